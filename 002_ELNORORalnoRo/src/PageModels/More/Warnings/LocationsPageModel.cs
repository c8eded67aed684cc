/*
 * Manages storm-warning settings: a push-notification switch and a list of favorite locations with
 * country code "de", each marked with whether warnings are enabled for it. PushEnabled stores the
 * choice in Settings and registers or unregisters push with the device and the backend. SetData
 * rebuilds the texts and the grouped list from the repository's favorites and warning config. The
 * RefreshData and FavoritesUpdate messages trigger SetData; they are subscribed on appearing and
 * unsubscribed on disappearing. Tapping a location opens ConfigPageModel for it.
 */
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.StormWarning;
using FreshMvvm;
using Plugin.PushNotification;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace ELNORO.RalnoRo.PageModels.More.Warnings
{
	public class LocationsPageModel : BasePageModel
	{
		public LocationsPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
		{
			Title = lang.GetString("Unwetterwarnungen");
		}

		private ObservableCollection<GroupedCollectionData<WarningWeatherLocation>> _resultList;
		public ObservableCollection<GroupedCollectionData<WarningWeatherLocation>> ResultList
		{
			get => _resultList;
			set
			{
				if (Equals(_resultList, value))
					return;

				_resultList = value;
				RaisePropertyChanged(nameof(ResultList));
			}
		}

		private bool _switchIsVisible;
		public bool SwitchIsVisible
		{
			get => _switchIsVisible;
			set
			{
				if (_switchIsVisible == value)
					return;

				_switchIsVisible = value;
				RaisePropertyChanged(nameof(SwitchIsVisible));
			}
		}

		private bool _listIsVisible;
		public bool ListIsVisible
		{
			get => _listIsVisible;
			set
			{
				if (_listIsVisible == value)
					return;

				_listIsVisible = value;
				RaisePropertyChanged(nameof(ListIsVisible));
			}
		}

		private string _textPushEnabled;
		public string TextPushEnabled
		{
			get => _textPushEnabled;
			set
			{
				if (string.Equals(_textPushEnabled, value, StringComparison.Ordinal))
					return;

				_textPushEnabled = value;
				RaisePropertyChanged(nameof(TextPushEnabled));
			}
		}

		private string _benachrichtigungenTitle;
		public string BenachrichtigungenTitle
		{
			get => _benachrichtigungenTitle;
			set
			{
				if (string.Equals(_benachrichtigungenTitle, value, StringComparison.Ordinal))
					return;

				_benachrichtigungenTitle = value;
				RaisePropertyChanged(nameof(BenachrichtigungenTitle));
			}
		}

		public bool PushEnabled
		{
			// With no Settings the switch reads as off.
			get => Settings?.PushEnabled ?? false;
			set
			{
				// Assigning the value already stored in Settings returns here: nothing is
				// registered again and no change is raised.
				if (PushEnabled == value)
					return;

				if (Settings != null)
				{
					Settings.PushEnabled = value;

					if (Settings.PushEnabled)
					{
						CrossPushNotification.Current.RegisterForPushNotifications();

						// Classes.Settings.WebwoPush decides whether the token goes to the
						// repository or to Helper.RegisterPushWebwo.
						if (!Classes.Settings.WebwoPush)
						{
							// The repository registration runs on a started Task, so the setter
							// returns before it completes.
							new Task(async () =>
							{
								if (await Repository.RegisterPush(CrossPushNotification.Current.Token)) Settings.LastPushReg = DateTime.Now;//wenn erfolgreich dann lastpushreg setzen
							}).Start();
						}
						else
						{
							Helper.RegisterPushWebwo(CrossPushNotification.Current.Token);
						}

					}
					else
					{
						// Any exception while reading the token or unregistering is swallowed; the
						// stored setting stays off.
						try
						{
							var token = CrossPushNotification.Current.Token;
							// With a blank token nothing is unregistered, neither on the backend
							// nor on the device.
							if (!string.IsNullOrWhiteSpace(token))
							{
								// The unregister call runs detached while the local unregistration
								// below runs at once, so it takes the token read before.
								new Task(async () =>
								{
									await Repository.UnRegisterPush(token);
									// LastPushReg is reset once the backend call completes,
									// whatever it returns.
									Settings.LastPushReg = DateTime.MinValue;
								}).Start();
								CrossPushNotification.Current.UnregisterForPushNotifications();
							}
						}
						catch
						{
						}
					}
				}

				RaisePropertyChanged(nameof(SwitchToggledCommand));
				RaisePropertyChanged(nameof(PushEnabled));
			}
		}

		private WarningWeatherLocation _selectedItem = null;
		public WarningWeatherLocation SelectedItem
		{
			get => _selectedItem;
			set
			{
				if (Equals(_selectedItem, value))
					return;

				_selectedItem = value;
				RaisePropertyChanged(nameof(SelectedItem));
				if (value != null)
					LocationTapped(value);
			}
		}

		private ICommand _gotoSettingsCommand;
		public ICommand GotoSettingsCommand => _gotoSettingsCommand ?? (_gotoSettingsCommand = new Command(async () =>
		{
			// The command does nothing when the launcher cannot open this URI.
			var uri = new Uri("app-settings:");
			if (await Launcher.CanOpenAsync(uri))
				await Launcher.OpenAsync(uri);
		}));

		private ICommand _switchToggledCommand;
		/// <summary>
		/// Toggling the switch only refreshes the text and list; the setting itself changes through
		/// the PushEnabled binding.
		/// </summary>
		public ICommand SwitchToggledCommand => _switchToggledCommand ?? (_switchToggledCommand = new Command(SetData));

		public override void Init(object initData)
		{
			base.Init(initData);
			BenachrichtigungenTitle = Lang.GetString("Benachrichtigungen");
			// The switch is shown only on Android.
			SwitchIsVisible = Device.RuntimePlatform == Device.Android;
		}

		protected override void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);
			PushEnabled = Settings.PushEnabled;
			// Subscribing before SetData means a refresh message that arrives after this point
			// rebuilds the list again.
			InitMessages(true);
			SetData();
		}

		protected override void ViewIsDisappearing(object sender, EventArgs e)
		{
			// Unsubscribing stops refresh messages from rebuilding the list while the page is
			// hidden.
			InitMessages(false);
			base.ViewIsDisappearing(sender, e);
		}

		private async void LocationTapped(WarningWeatherLocation locationItem)
		{
			// Clearing first lets the same location be tapped again; the nested setter call passes
			// null and stops there.
			SelectedItem = null;
			// Entries marked Empty open nothing.
			if (locationItem.Empty)
				return;

			await CoreMethods.PushPageModel<ConfigPageModel>(locationItem);
		}

		private void InitMessages(bool subscribe)
		{
			if (subscribe)
			{
				MessagingCenter.Subscribe<App>(this, "RefreshData", sender => SetData());
				MessagingCenter.Subscribe<Repository>(this, "FavoritesUpdate", sender => SetData());
			}
			else
			{
				MessagingCenter.Unsubscribe<App>(this, "RefreshData");
				MessagingCenter.Unsubscribe<Repository>(this, "FavoritesUpdate");
			}
		}

		private void SetData()
		{
			// The text and the list visibility both follow PushEnabled.
			TextPushEnabled = Lang.GetString(PushEnabled ? "Push-Benachrichtigungen sind aktiviert." : "ACHTUNG: Push-Benachrichtigungen sind deaktiviert.");
			ListIsVisible = PushEnabled;
			var favorites = Repository.GetFavorites();
			var configData = Repository.GetStormWarningConfig();

			List<WarningWeatherLocation> resultList = null;
			// Favorites are matched on "de" after ToLower, so "DE" is kept too; a null favorites
			// result or value gives an empty list.
			var loc = favorites?.Value?.Where(f => f.CountryCode.ToLower().Equals("de"));
			var fav = loc != null ? loc.ToList() : new List<WeatherLocation>();
			if (fav.Any())
			{
				foreach (var weatherLocation in fav)
				{
					// resultList is created only for the first match, so with no matching
					// favorites it stays null and the else branch below sets an empty collection.
					resultList ??= new List<WarningWeatherLocation>();
					var item = new WarningWeatherLocation
					{
						Empty = false,
						AdminName = weatherLocation.AdminName,
						CountryCode = weatherLocation.CountryCode,
						Latitude = weatherLocation.Latitude,
						Longitude = weatherLocation.Longitude,
						Name = weatherLocation.Name,
						PostalCode = weatherLocation.PostalCode
					};

					// Without config data WarningConf keeps its default; otherwise it is true only
					// if an entry with the favorite's GeoId exists and has WarningsEnabled set.
					if (configData?.Value != null)
					{
						var configItem = configData.Value.FirstOrDefault(wc => wc != null && wc.Id == weatherLocation.GeoId);
						item.WarningConf = configItem != null && configItem.WarningsEnabled;
					}

					resultList.Add(item);
				}
			}

			if (resultList != null)
			{
				var order = new List<string> { Lang.GetString("Favoriten") };
				// Groups are keyed by GroupName and sorted by their index in order. A name not in
				// that list gets -1 and sorts ahead of the localized "Favoriten" (0). For example,
				// groups "Favoriten" and "X" come out as X, Favoriten.
				ResultList = new ObservableCollection<GroupedCollectionData<WarningWeatherLocation>>(resultList.Select(f => f.GroupName).Distinct().OrderBy(f => order.IndexOf(f)).Select(grName => new GroupedCollectionData<WarningWeatherLocation>(grName, resultList.Where(f => f.GroupName.Equals(grName)))));
			}
			else
			{
				ResultList = new ObservableCollection<GroupedCollectionData<WarningWeatherLocation>>();
			}
		}
	}

	/// <summary>
	/// Only sets the localized title and adds no behavior to BasePageModel.
	/// </summary>
	public class WarningLevelPageModel : BasePageModel
	{
		public WarningLevelPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
		{
			Title = lang.GetString("Warnstufen");
		}
	}
}
