namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Kenner für Mondphasen
    /// </summary>
    public enum MoonPhaseType
    {
        /// <summary>
        /// </summary>
        NewMoon,
        /// <summary>
        /// </summary>
        WaxingCrescent,
        /// <summary>
        /// </summary>
        FirstQuarter,
        /// <summary>
        /// </summary>
        WaxingGibbous,
        /// <summary>
        /// </summary>
        FullMoon,
        /// <summary>
        /// </summary>
        WaningGibbous,
        /// <summary>
        /// </summary>
        LastQuarter,
        /// <summary>
        /// </summary>
        WaningCrescent,
        /// <summary>
        /// </summary>
        Unknown,                
    }
}
