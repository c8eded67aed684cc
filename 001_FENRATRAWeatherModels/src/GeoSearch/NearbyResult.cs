namespace FENRATRA.Weather.Models.GeoSearch
{
    /// <summary>
    /// Ergebnis einer Umkreissuche in der Nähare
    /// </summary>	
	public class NearbyResult
    {
        /// <summary>
        /// </summary>	
        public double Distance { get; set; }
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
    }
}
