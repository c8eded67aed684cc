namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Daten zum Wind
    /// </summary>
    public class Wind
    {
        /// <summary>
        /// </summary>
        public WindDirection WindDirection { get; set; }
        /// <summary>
        /// </summary>
        public int? WindSpeed { get; set; }
        /// <summary>
        /// </summary>
        public int? Gusts { get; set; }
        /// <summary>
        /// </summary>
        public int? Gusts3H { get; set; }

        /// <summary>
        /// </summary>
        public Wind() { }
        /// <summary>
        /// </summary>
        public Wind(WindDirection windDirection, int? windSpeed, int? gusts, int? gusts3H)
        {
            // WindDirection may be null. The speeds are whole numbers, so fractional source values
            // must be rounded before they are set.
            WindDirection = windDirection;
            WindSpeed = windSpeed;
            Gusts = gusts;
            Gusts3H = gusts3H;
        }
    }
}
