namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Daten zur Verdunstung
    /// </summary>
    public class Evaporation
    {
        /// <summary>
        /// </summary>
        public double? EvaporationValue { get; set; }
        /// <summary>
        /// </summary>
        public string EvaporationText { get; set; }
        /// <summary>
        /// </summary>
        public double? EvaporationValue3H { get; set; }
        /// <summary>
        /// </summary>
        public string EvaporationText3H { get; set; }

        /// <summary>
        /// </summary>
        public Evaporation() { }
        /// <summary>
        /// </summary>
        public Evaporation(double? value, string text, double? value3H, string text3H)
        {
            // The same layout as Dew: a value and text now, plus a three-hour pair. The empty
            // constructor stays because any declared constructor removes the implicit
            // parameterless one.
            EvaporationValue = value;
            EvaporationText = text;
            EvaporationValue3H = value3H;
            EvaporationText3H = text3H;
        }
    }
}
