namespace FENRATRA.Weather.Models.GeoSearch
{
    /// <summary>
    /// Ergebnis auch Ortssuche
    /// </summary>	
	public class Result
    {
        /// <summary>
        /// </summary>	
        public double Longitude { get; set; }
        /// <summary>
        /// </summary>	
        public string CountryCode { get; set; }
        /// <summary>
        /// </summary>	
        public string PostalCode { get; set; }
        /// <summary>
        /// </summary>	
        public string Name { get; set; }
        /// <summary>
        /// </summary>	
        public string AdminName { get; set; }
        /// <summary>
        /// </summary>	
        public double Latitude { get; set; }
    }
}
