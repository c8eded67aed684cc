using System;

namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Tages-/Stundenzusammenfassung
    /// </summary>	
    public class Overview
    {
        /// <summary>
        /// </summary>	
        public WeatherSymbol WeatherSymbol { get; set; }
        /// <summary>
        /// </summary>	
        public double? TempMin { get; set; }
        /// <summary>
        /// </summary>	
        public double? TempMax { get; set; }
        /// <summary>
        /// </summary>	
        public Wind Wind { get; set; }
        /// <summary>
        /// </summary>	
        public Precipitation Precipitation { get; set; }
        /// <summary>
        /// </summary>	
        public Boolean SoilFrost { get; set; }
        /// <summary>
        /// </summary>	
        public double? Sun { get; set; }

    }
}
