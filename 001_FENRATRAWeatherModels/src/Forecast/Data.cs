/*
 * One forecast record for a point in time, with local and UTC time, weather symbols and state,
 * nested measurement objects and nullable numbers, where null leaves a value unset. Clone gives a
 * new record whose own properties can be reassigned without touching the source.
 */
using System;

namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Ein Vorhersagedatensatz
    /// </summary>	
    public class Data : ICloneable
    {
        /// <summary>
        /// </summary>	
        public DateTime Time { get; set; }
        /// <summary>
        /// </summary>	
        public DateTime TimeUtc { get; set; }
        /// <summary>
        /// </summary>	
        public WeatherSymbol WeatherSymbol { get; set; }
        /// <summary>
        /// </summary>	
        public WeatherSymbol DayWeatherSymbol { get; set; }
        /// <summary>
        /// </summary>	
        public WeatherState WeatherState { get; set; }
        /// <summary>
        /// </summary>	
		public Temperature Temperature { get; set; }
        /// <summary>
        /// </summary>	
        public Precipitation Precipitation { get; set; }
        /// <summary>
        /// </summary>	
        public Int32? RelativeHumidity { get; set; }
        /// <summary>
        /// </summary>	
        public Wind Wind { get; set; }
        /// <summary>
        /// </summary>	
        public Double? Sun { get; set; }
        /// <summary>
        /// </summary>	
        public Double? Pressure { get; set; }
        /// <summary>
        /// </summary>	
        public Evaporation Evaporation { get; set; }
        /// <summary>
        /// </summary>	
        public Dew Dew { get; set; }

        /// <summary>
        /// </summary>	
        public object Clone()
        {
            // Each of the thirteen properties is copied. DateTime, enum and nullable values are
            // copied outright, but WeatherSymbol, Temperature, Precipitation, Wind, Evaporation
            // and Dew are classes, so the clone shares those objects with the source. Setting
            // Wind.WindSpeed on the clone also changes the source's Wind, so give the clone a new
            // Wind object instead.
            return new Data()
            {
                Time = Time,
                TimeUtc = TimeUtc,
                WeatherSymbol = WeatherSymbol,
                DayWeatherSymbol = DayWeatherSymbol,
                WeatherState = WeatherState,
                Temperature = Temperature,
                Precipitation = Precipitation,
                RelativeHumidity = RelativeHumidity,
                Wind = Wind,
                Sun = Sun,
                Pressure = Pressure,
                Evaporation = Evaporation,
                Dew = Dew
            };
		}
	}
}
