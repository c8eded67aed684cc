/*
 * Weather reported by one station at a date, reusing the forecast WeatherSymbol, Dew and Wind
 * types; unset readings stay null.
 */
using FENRATRA.Weather.Models.Forecast;
using System;

namespace FENRATRA.Weather.Models.WeatherStations
{
	public class Station
	{
        public DateTime Date { get; set; }
        public string Name { get; set; }
        public double? Distance { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public WeatherSymbol WeatherSymbol { get; set; }
        /// <summary>
        /// These are plain nullable numbers, unlike Forecast.Data, where Temperature and
        /// Precipitation are objects.
        /// </summary>
        public double? Precipitation { get; set; }
        public double? Sun { get; set; }
        public double? Temperature { get; set; }
        public Dew  Dew { get; set; }
        public int? RelativeHumidity { get; set; }
        public double? PressureMsl { get; set; }
        public Wind Wind { get; set; }

    }
}
