namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Daten zum Niederschlag
    /// </summary>
    public class Precipitation
    {
        /// <summary>
        /// </summary>
        public double? PoP { get; set; }
        /// <summary>
        /// </summary>
        public double? DayPoP { get; set; }
        /// <summary>
        /// </summary>
        public double? Amount { get; set; }
        /// <summary>
        /// </summary>
        public double? Amount3H { get; set; }

        /// <summary>
        /// </summary>
        public Precipitation() { }
        /// <summary>
        /// </summary>
        public Precipitation(double? poP, double? dayPoP, double? amount, double? amount3H)
        {
            // PoP and DayPoP are the hour and day probabilities. Amount and Amount3H are the
            // hourly and three-hour totals. Each may be null.
            PoP = poP;
            DayPoP = dayPoP;
            Amount = amount;
            Amount3H = amount3H;
        }
    }
}
