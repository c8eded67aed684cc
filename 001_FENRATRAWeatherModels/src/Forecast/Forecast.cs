using System;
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
        /// <summary>
        /// Id of the place, derived from the coordinates, so data fetched for the same coordinates
        /// carries the same id.
        /// </summary>
        public int GeoId => GetGeoId(Latitude, Longitude);

        /// <summary>
        /// The same coordinates give the same id on every runtime and across app starts.
        /// </summary>
        public static int GetGeoId(double latitude, double longitude)
        {
            var bits = BitConverter.DoubleToInt64Bits(latitude) * 397 ^ BitConverter.DoubleToInt64Bits(longitude);
            return (int)bits ^ (int)(bits >> 32);
        }
    }
}
