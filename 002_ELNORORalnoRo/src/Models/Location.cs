/*
 * Plain data holder for a location: id, name and zip code, plus a weather id and float latitude
 * and longitude.
 */
using System.ComponentModel;

namespace ELNORO.RalnoRo.Models {
    public class Location : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }
        public string Name { get; set; }
        public string ZipCode { get; set; }
        public string WeatherId { get; set; }
        public float WeatherLatitude { get; set; }
        public float WeatherLongitude { get; set; }
    }
}
