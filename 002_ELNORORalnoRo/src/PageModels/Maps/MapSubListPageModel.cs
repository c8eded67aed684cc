/*
 * Builds a country-grouped list of regional map videos for the MapType passed to Init, and opens
 * the video page when a region is selected. SetData turns each country's region names into
 * MapVideo items with a formatted URL. SelectedItem passes a non-null choice to ItemTapped, which
 * then resets the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;

using FENRATRA.Weather.Models;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.Maps;
using MapType = ELNORO.RalnoRo.Models.Maps.MapType;


namespace ELNORO.RalnoRo.PageModels.Maps
{
    public class MapSubListPageModel : BasePageModel
    {
        private MapVideo _selectedItem;
        private ObservableCollection<GroupedCollectionData<MapVideo>> _mapList;
        #region Properties

        public ObservableCollection<GroupedCollectionData<MapVideo>> MapList
        {
            get => _mapList;
            set
            {
                if (Equals(_mapList, value)) return;
                _mapList = value;
                RaisePropertyChanged(nameof(MapList));
            }
        }

        public MapVideo SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value)) return;
                _selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
                if (value != null) ItemTapped(value);
            }
        }

        #endregion

        public MapSubListPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
        {
            Title = lang.GetString("Regionen");
        }


        public override void Init(object initData)
        {
            // Only a MapType argument fills the list. Any other init data leaves MapList
            // unchanged.
            switch (initData)
            {
                case MapType mapType:
                    this.SetData(mapType);
                    break;
            }
        }

        void ItemTapped(MapVideo videoItem)
        {
            CoreMethods.PushPageModel<VideoPageModel>(videoItem);
            // Clearing the selection lets the same region be chosen again. The setter ignores
            // null, so this does not navigate a second time.
            SelectedItem = null;
        }

        private void SetData(MapType mapType)
        {
            try
            {
                var menuData = new List<GroupedCollectionData<MapVideo>>();
                // Fixes the group order as DE, AT, CH. Countries that are in VideoData but not in
                // this list get no group.
                var countrySortList = new List<CountryCode>()
                {
                    CountryCode.DE, CountryCode.AT, CountryCode.CH
                };

                foreach (var sortItem in countrySortList)
                {
                    if (mapType.VideoData.ContainsKey(sortItem))
                    {
                        IEnumerable<MapVideo> mapVideos = mapType.VideoData[sortItem].Regions.Select(region => new MapVideo
                        {
                            Name = Lang.GetString(region),
                            Url = string.Format(mapType.VideoData[sortItem].VideoUrl, mapType.VideoType, region),
                            MapType = mapType
                        });
                        
                        // The group heading is the localized lookup of the country code's enum
                        // name, such as DE.
                        menuData.Add(new GroupedCollectionData<MapVideo>(Lang.GetString($"{sortItem}"), mapVideos));
                    }

                }

                MapList = new ObservableCollection<GroupedCollectionData<MapVideo>>(menuData);
            }
            catch (Exception)
            {
                MapList = new ObservableCollection<GroupedCollectionData<MapVideo>>();
            }
        }
    }
}
