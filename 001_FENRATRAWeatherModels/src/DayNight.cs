namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Kenner für Tag und Nacht
    /// </summary>
    public enum DayNight
    {
        /// <summary>
        /// NotSet is 0 and therefore the default of an unset field.
        /// </summary>
        NotSet, Day, Night
    }
}
