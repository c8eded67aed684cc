using System.ComponentModel;
using ELNORO.RalnoRo.Interfaces;
using FENRATRA.Weather.Models.GeoSearch;
using FreshMvvm;

namespace ELNORO.RalnoRo.Models
{
    /// <summary>
    /// A place: a search result as the backend sends it, a favourite or the phone's position.
    /// </summary>
    public class WeatherLocation : Result, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }
        /// <summary>
        /// Set when the place is saved as a favourite; -1 and -2 mark the widget's pseudo rows.
        /// </summary>
        public int LocationId { get; set; }
        /// <summary>
        /// The same id as a forecast for these coordinates; warning configs are kept under it.
        /// </summary>
        public int GeoId => FENRATRA.Weather.Models.Forecast.Forecast.GetGeoId(Latitude, Longitude);
        /// <summary>
        /// The localized country code, e.g. "Deutschland" for DE; search results are grouped by it.
        /// </summary>
        public string CountryName => FreshIOC.Container.Resolve<IResources>().GetString(CountryCode ?? "");
        public string GroupName => FreshIOC.Container.Resolve<IResources>().GetString("Favoriten");
        public string ZipName => string.IsNullOrWhiteSpace(PostalCode) ? Name : $"{PostalCode} {Name}";
        /// <summary>
        /// Starts with a line break, so it can follow the name directly; empty when neither is known.
        /// </summary>
        public string AdminNameCountryCode => string.IsNullOrWhiteSpace(CountryCode)
            ? (string.IsNullOrWhiteSpace(AdminName) ? "" : $"\n{AdminName}")
            : $"\n{AdminName} ({CountryCode})";

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
