/*
 * Lists the data points of a map so the user can pick one. Init fills the list from a Map,
 * pre-selects the entry at its index and scrolls to it. A later selection pops the page and hands
 * the chosen MapData back through PopPageModel. The _fromInit flag keeps the pre-selection made by
 * Init from closing the page at once.
 */
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models.Maps;
using FreshMvvm;
using System.Collections.ObjectModel;

namespace ELNORO.RalnoRo.PageModels.Maps
{
	public class MapDateListPageModel : BasePageModel
	{
		public MapDateListPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
		{
			Title = lang.GetString("Kartenwerte");
		}

		private ObservableCollection<MapData> _mapDateList;
		public ObservableCollection<MapData> MapDateList
		{
			get => _mapDateList;
			set
			{
				if (Equals(_mapDateList, value))
					return;

				_mapDateList = value;
				RaisePropertyChanged(nameof(MapDateList));
			}
		}

		private int _scrollToItem;
		public int ScrollToItem
		{
			get => _scrollToItem;
			set
			{
				if (_scrollToItem == value)
					return;

				_scrollToItem = value;
				RaisePropertyChanged(nameof(ScrollToItem));
			}
		}

		private MapData _selectedItem = null;
		public MapData SelectedItem
		{
			get => _selectedItem;
			set
			{
				if (Equals(_selectedItem, value))
					return;

				_selectedItem = value;
				RaisePropertyChanged(nameof(SelectedItem));
				if (value != null)
					ItemTapped(value);
			}
		}

		private bool _fromInit = false;
		private void ItemTapped(MapData mapDateItem)
		{
			// Items with Stop set are ignored: nothing is popped and the selection stays in place.
			if (!SelectedItem.Stop)
			{
				if (!_fromInit)
				{
					CoreMethods.PopPageModel(SelectedItem);
					// Clearing the selection lets the same item be picked again; this nested
					// setter call passes null, so it does not reach ItemTapped.
					SelectedItem = null;
				}
				else
				{
					// The selection made by Init is swallowed; the pre-selected item stays
					// highlighted.
					_fromInit = false;
				}
			}
		}

		public override async void Init(object initData)
		{
			if (initData is Map map)
			{
				_fromInit = true;
				MapDateList = new ObservableCollection<MapData>(map.MapData);
				// map.Index must be a valid index into map.MapData, otherwise this throws.
				SelectedItem = map.MapData[map.Index];
				// The flag is reset here too, because ItemTapped leaves it set when the
				// pre-selected item has Stop set.
				_fromInit = false;
				ScrollToItem = map.Index;
			}
			else
			{
				// Without a Map there is nothing to show, so the page closes itself.
				await CoreMethods.PopPageModel();
			}
		}
	}
}
