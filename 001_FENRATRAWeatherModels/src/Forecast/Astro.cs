namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Astronomische Daten zu einem Datum 
    /// </summary>	
    public class Astro
    {
        /// <summary>
        /// </summary>	
        public MoonPhase DailyPhase { get; set; }
        /// <summary>
        /// </summary>	
        public MoonPhase NextPhase { get; set; }
        /// <summary>
        /// </summary>	
        public string Moonrise { get; set; }
        /// <summary>
        /// </summary>	
        public string Moonset { get; set; }
        /// <summary>
        /// </summary>	
        public string TwilightStart { get; set; }
        /// <summary>
        /// </summary>	
        public string TwilightEnd { get; set; }
        /// <summary>
        /// </summary>	
        public string SunRise { get; set; }
        /// <summary>
        /// </summary>	
        public string SunSet { get; set; }

    }
}
