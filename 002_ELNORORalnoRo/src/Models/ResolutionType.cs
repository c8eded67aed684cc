namespace ELNORO.RalnoRo.Models
{
    /// <summary>
    /// Unknown is 0, so an unset value reads as Unknown.
    /// </summary>
    public enum ResolutionType
    {
        Unknown,
        Low,
        Medium,
        High,
        /// <summary>
        /// The names the Android display service uses, with the same values.
        /// </summary>
        Small = Low,
        Middle = Medium,
        Large = High
    }
}
