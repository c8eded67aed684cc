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
        High
    }
}
