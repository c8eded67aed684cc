using System.Collections.Generic;

namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Liste von Vorhersagedaten zu einem Ort
    /// </summary>	
    public class Forecast
    {
        /// <summary>
        /// </summary>	
        public double Latitude { get; set; }
        /// <summary>
        /// </summary>	
        public double Longitude { get; set; }
        /// <summary>
        /// </summary>	
        public string Name { get; set; }
        /// <summary>
        /// </summary>	
        public string AdminName { get; set; }
        /// <summary>
        /// </summary>	
        public string CountryCode { get; set; }
        /// <summary>
        /// </summary>	
        public List<Day> Days { get; set; }
    }
}
