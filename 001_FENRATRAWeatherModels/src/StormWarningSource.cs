namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Herkunft von Unwetterwarnungen
    /// </summary>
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
        Undefined=99
    }
}
