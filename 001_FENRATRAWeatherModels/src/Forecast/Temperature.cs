namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Daten der Temperatur
    /// </summary>
    public class Temperature
    {
        /// <summary>
        /// </summary>
        public double? Temp { get; set; }
        /// <summary>
        /// </summary>
        public double? TempGround { get; set; }
        /// <summary>
        /// </summary>
        public bool SoilFrost { get; set; }

        /// <summary>
        /// </summary>
        public Temperature()
        {
        }

        /// <summary>
        /// </summary>
        public Temperature(double? temp, double? tempGround, bool soilFrost)
        {
            // Temp and TempGround stay null when unknown. SoilFrost is a plain bool and defaults
            // to false.
            Temp = temp;
            TempGround = tempGround;
            SoilFrost = soilFrost;
        }
    }
}
