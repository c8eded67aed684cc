namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Daten zum Taupunkt
    /// </summary>
    public class Dew
    {
        /// <summary>
        /// </summary>
        public double? DewValue { get; set; }
        /// <summary>
        /// </summary>
        public string DewText { get; set; }
        /// <summary>
        /// </summary>
        public double? DewValue3H { get; set; }
        /// <summary>
        /// </summary>
        public string DewText3H { get; set; }

        /// <summary>
        /// </summary>
        public Dew() { }
        /// <summary>
        /// </summary>
        public Dew(double? value, string text, double? value3H, string text3H)
        {
            // The Value and Text pair describes the hourly dew point, and the 3H pair the
            // three-hour one. The explicit empty constructor keeps new Dew() available, since
            // declaring this one removes the implicit default.
            this.DewValue = value;
            this.DewText = text;
            this.DewValue3H = value3H;
            this.DewText3H = text3H;
        }
    }
}
