namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Daten zum Wettersymbol
    /// </summary>
    public class WeatherSymbol
    {
        /// <summary>
        /// </summary>
        public WeatherSymbolType? Type { get; set; }
        /// <summary>
        /// </summary>
        public DayNight DayNight { get; set; }
        /// <summary>
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// </summary>
        public string Icon { get; set; }
    }
}
