namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Rückgabeobjekt eines Standorts bei den Push-Warnungen
    /// </summary>
    public class PushLocation
    {
        /// <summary>
        /// </summary>
        public string LocationName { get; set; }
        /// <summary>
        /// </summary>
        public string LocationId { get; set; }
        /// <summary>
        /// </summary>
        public double LocationLat { get; set; }
        /// <summary>
        /// </summary>
        public double LocationLong { get; set; }
        /// <summary>
        /// </summary>
        public System.Collections.Generic.List<StormWarningType> ListOfStormTypes { get; set; }
    }
}
