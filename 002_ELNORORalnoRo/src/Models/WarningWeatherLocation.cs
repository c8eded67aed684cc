namespace ELNORO.RalnoRo.Models
{
    /// <summary>
    /// A row of the storm warning locations list.
    /// </summary>
    public class WarningWeatherLocation : WeatherLocation
    {
        /// <summary>
        /// A placeholder row, which opens nothing when tapped.
        /// </summary>
        public bool Empty { get; set; }
        /// <summary>
        /// Warnings are switched on for this place.
        /// </summary>
        public bool WarningConf { get; set; }
        public string Image => WarningConf ? "warnmeldung.png" : null;
    }
}
