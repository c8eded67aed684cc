/*
 * Shows the user's saved weather locations as grouped lists and lets them open or delete one.
 * SetData rebuilds ResultList from the repository when the view appears, after a delete, and on
 * the "RefreshData" and "FavoritesUpdate" messages subscribed in the constructor. Selecting an
 * item runs LocationTappedCommand, which broadcasts the location and then clears the selection.
 * The _deleting flag stops a selection made during a delete from starting that navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using FENRATRA.Weather.Models;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.StormWarning;
using Mapsui.Geometries;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace ELNORO.RalnoRo.PageModels.Favorites
{
    public class FavoritesPageModel : BasePageModel
    {
        private ObservableCollection<GroupedCollectionData<WeatherLocation>> _resultList;
        private WeatherLocation _selectedItem;
        /// <summary>
        /// True only while DeleteCommand runs its confirmation, so the SelectedItem setter does not
        /// open a location during that time.
        /// </summary>
        private bool _deleting;
        private ICommand _deleteCommand;
        private ICommand _locationTappedCommand;

        #region Properties

        public ObservableCollection<GroupedCollectionData<WeatherLocation>> ResultList
        {
            get => _resultList;
            set
            {
                if (Equals(_resultList, value)) return;
                _resultList = value;
                RaisePropertyChanged(nameof(ResultList));
            }
        }

        public WeatherLocation SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value)) return;
                _selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
                // Null is skipped, so when the command resets SelectedItem to null it does not run
                // again. The reset also lets the same row be tapped again, since an equal value
                // returns early above.
                if (value != null && !_deleting) LocationTappedCommand.Execute(value);
            }
        }

        #endregion

        #region Commands

        public ICommand DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new Command<WeatherLocation>(async locationItem =>
            {
                _deleting = true;
                // The warning text depends on whether storm warnings are switched on for this
                // GeoId. A missing config counts as off.
                var stormWarningConfig = Repository.GetStormWarningConfig(locationItem.GeoId);

                var deleteString = Lang.GetString(
                    stormWarningConfig != null && stormWarningConfig.WarningsEnabled
                        ? "Wenn Sie ihren Favoriten löschen gehen Ihre Einstellungen für die Unwetterwarnungen verloren. Sind Sie sicher?"
                        : "Ihr Favorit wird gelöscht. Sind Sie sicher?");

                // Only iOS and Android get a prompt. On any other platform nothing is deleted,
                // though the flag is still reset and the list reloaded below.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    string result = await CoreMethods.DisplayActionSheet(deleteString, null, null,
                        Lang.GetString("Okay"), Lang.GetString("Abbrechen"));
                    // The action sheet returns the text of the pressed button, so deletion happens
                    // only when it matches the localized Okay label.
                    if (result != null && result.Equals(Lang.GetString("Okay")))
                        Repository.DeleteFavorite(locationItem.LocationId, locationItem.GeoId, true);
                }

                if (Device.RuntimePlatform == Device.Android)
                {
                    if (await CoreMethods.DisplayAlert(Lang.GetString("Favorit löschen"),
                        deleteString,
                        Lang.GetString("Okay"), Lang.GetString("Abbrechen")))
                        Repository.DeleteFavorite(locationItem.LocationId, locationItem.GeoId, true);
                }

                _deleting = false;
                // Reloads from the repository whether or not the item was deleted.
                SetData();
            }));


        public ICommand LocationTappedCommand => _locationTappedCommand ?? (_locationTappedCommand =
            new Command<WeatherLocation>(locationItem =>
            {
                // Entries of type Current only clear the selection and send no update message.
                if (locationItem is FavoritesWeatherLocation favoritesWeatherLocation &&
                    favoritesWeatherLocation.Type == FavoritesWeatherLocationType.Current)
                {
                    SelectedItem = null;
                    return;
                }

                // Other parts of the app receive the chosen location through this message, which
                // is sent with the current App as sender.
                MessagingCenter.Send((App)Application.Current, "WeatherLocationUpdate", locationItem);
                SelectedItem = null;
            }));

        #endregion

        #region Constructors

        public FavoritesPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) :
            base(settings, boilerPlate, repository, lang)
        {
            Title = lang.GetString("Favoriten");
            // The subscriptions belong to this instance, and passing false removes both again.
            InitMessages(true);
        }

        #endregion

        #region View Callbacks

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            SetData();
        }

        #endregion

        #region Methods

        private void InitMessages(bool subscribe)
        {
            if (subscribe)
            {
                MessagingCenter.Subscribe<App>(this, "RefreshData", sender =>
                {
                    SetData();
                });

                MessagingCenter.Subscribe<Repository>(this, "FavoritesUpdate", sender => { SetData(); });
                return;
            }

            MessagingCenter.Unsubscribe<App>(this, "RefreshData");
            MessagingCenter.Unsubscribe<Repository>(this, "FavoritesUpdate");
        }


        #region Favorites

        private void SetData()
        {
            var cachedFavs = Repository.GetFavorites();
            // A null result, a null Value or an empty list gives an empty collection instead.
            if (cachedFavs?.Value != null && cachedFavs.Value.Count > 0)
            {
                // Groups are ordered by their index in this list. Any name other than the
                // localized Favoriten gets -1 and sorts first, and OrderBy is stable. So groups A,
                // Favoriten and B, in that order of first appearance, come out as A, B, Favoriten.
                List<string> sortList = new List<string>() {Lang.GetString("Favoriten")};
                ResultList = new ObservableCollection<GroupedCollectionData<WeatherLocation>>(cachedFavs.Value.Select(f => f.GroupName)
                    .Distinct().OrderBy(f => sortList.IndexOf(f)).Select(grName => new GroupedCollectionData<WeatherLocation>(grName,
                        cachedFavs.Value.Where(f => f.GroupName.Equals(grName)))));
            }
            else
            {
                ResultList = new ObservableCollection<GroupedCollectionData<WeatherLocation>>();
            }
        }

        #endregion

        #endregion
    }
}
