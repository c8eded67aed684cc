namespace ELNORO.RalnoRo.Models
{
    /// <summary>
    /// Kind of a search list row that is not a place: the position lookup or a message.
    /// </summary>
    public enum SearchResultWeatherLocationType
    {
        CurrentLoaction,
        NoResults
    }
}
