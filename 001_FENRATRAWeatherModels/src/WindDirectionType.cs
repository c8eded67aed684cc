namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Kenner für Windrichtung
    /// </summary>
    public enum WindDirectionType
    {
        /// <summary>
        /// </summary>
        Undefined,
        /// <summary>
        /// </summary>
        NO,
        /// <summary>
        /// </summary>
        O,
        /// <summary>
        /// </summary>
        SO,
        /// <summary>
        /// </summary>
        S,
        /// <summary>
        /// </summary>
        SW,
        /// <summary>
        /// </summary>
        W,
        /// <summary>
        /// </summary>
        NW,
        /// <summary>
        /// </summary>
        N,
        /// <summary>
        /// </summary>
        AllDirections,
    }
}
