namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Herkunft von Unwetterwarnungen
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(TolerantEnumConverter))]
    public enum StormWarningSource
    {
        /// <summary>
        /// </summary>
        Kachelmann, 
        /// <summary>
        /// </summary>
        DWD,
        /// <summary>
        /// </summary>
        Undefined=99,
        /// <summary>
        /// The app's name for the premium source.
        /// </summary>
        WelvaZo = Kachelmann
    }
}
