using System.Collections.Generic;
using Fc = ELNORO.RalnoRo.Models.Forecast;

namespace ELNORO.RalnoRo.Models.WeatherStations
{
    /// <summary>
    /// The stations near a place, cached with the coordinates they were fetched for.
    /// </summary>
    public class WeatherStations
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public List<Station> Stations { get; set; }
        public int GeoId => FENRATRA.Weather.Models.Forecast.Forecast.GetGeoId(Latitude, Longitude);
    }

    /// <summary>
    /// The backend's station reading with the app's display texts.
    /// </summary>
    public class Station : FENRATRA.Weather.Models.WeatherStations.Station
    {
        public new Fc.Wind Wind { get; set; }
        public new Fc.Dew Dew { get; set; }
        public string DistText => Distance.HasValue ? $"{Distance:0.0} km" : null;
        public string MeasureTime => $"{Date:dd.MM.yyyy HH:mm}";
        public string StatusSymbol => Fc.Data.Symbol(WeatherSymbol);
        public string TempText => Temperature.HasValue ? $"{Fc.Temperature.Round(Temperature)}°" : null;
        public string RelativeHumidityText => RelativeHumidity.HasValue ? $"{RelativeHumidity} %" : null;
        public string PrecipitationText => Precipitation.HasValue ? $"{Precipitation:0.0} mm" : null;
    }
}
