/*
 * Shows the cached stations near the forecast place and asks the repository to refresh them while
 * the page is visible. Init fills the list from the cache at once. Each appearance subscribes to
 * the repository's WeatherStationUpdate message and starts an update, and that message's handler
 * clears the busy flags and rebuilds the list from the cache. Disappearing unsubscribes, so an
 * update that finishes while the page is hidden does not reach it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models.WeatherStations;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.PageModels.Weather
{
    /// <summary>
    /// Lists the weather stations near the current forecast place, as the repository caches them.
    /// </summary>
    public class WeatherStationsPageModel : BasePageModel
    {
        private ObservableCollection<Station> _stationList;

        #region Properties

        public ObservableCollection<Station> StationList
        {
            get => _stationList;
            set
            {
                // Equals compares references here, so assigning the same collection raises no
                // change, while SetData always builds a new collection and so always notifies.
                if (Equals(_stationList, value))
                {
                    return;
                }

                _stationList = value;
                RaisePropertyChanged(nameof(StationList));
            }
        }

        /// <summary>
        /// Only this command forces the repository to fetch anew; appearing and the app's
        /// RefreshData message leave that choice to the repository.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand =
                                              new Command(() => { UpdateData(true, false); }));

        private ICommand _refreshCommand;
        #endregion

        #region Fields, Ctor / Methods / Overrides

        public WeatherStationsPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) :
            base(settings, boilerPlate, repository, lang)
        {
            Title = lang.GetString("Wetterstationen");
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            SetData();
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            InitMessages(true);
            UpdateData(false, true);
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            InitMessages(false);
            base.ViewIsDisappearing(sender, e);
        }
        #endregion

        #region Private Helpers
        private void UpdateData(bool forceUpdate, bool isDataRefreshing)
        {
            // The result is delivered through the "WeatherStationUpdate" message.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            IsDataRefreshing = isDataRefreshing;
            Repository.UpdateWeatherStations(forceUpdate);
        }

        private void InitMessages(bool subscribe)
        {
            if (subscribe)
            {
                MessagingCenter.Subscribe<Repository, bool>(this, "WeatherStationUpdate",
                    (sender, status) =>
                    {
                        IsBusy = false;
                        IsRefreshing = false;
                        IsDataRefreshing = false;
                        SetData();
                    });

                MessagingCenter.Subscribe<App>(this, "RefreshData",
                    (sender) => { UpdateData(false, true); });
            }
            else
            {
                MessagingCenter.Unsubscribe<Repository, bool>(this, "WeatherStationUpdate");
                MessagingCenter.Unsubscribe<App>(this, "RefreshData");
            }
        }

        private void SetData()
        {
            // A missing cache entry and one without stations both give an empty list rather than
            // null, so the bound view always has a collection.
            var stations = Repository.GetWeatherStations()?.Value?.Stations;
            StationList = stations != null
                ? new ObservableCollection<Station>(stations)
                : new ObservableCollection<Station>();
        }
        #endregion
    }
}
