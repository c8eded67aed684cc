namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Kenner für Level einer Unwetterwarnung
    /// </summary>
    /// <remarks>
    /// Im OutputJson als String
    /// </remarks>
    public enum StormWarningLevel
    {
        /// <summary>
        /// </summary>
        prealert, 
        /// <summary>
        /// </summary>
        slight, 
        /// <summary>
        /// </summary>
        moderate,
        /// <summary>
        /// </summary>
        heavy,
        /// <summary>
        /// </summary>
        extreme,
        /// <summary>
        /// </summary>
        Undefined=99
    }
}
