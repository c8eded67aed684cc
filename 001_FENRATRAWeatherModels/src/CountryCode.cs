namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Kenner eines für das Land
    /// </summary>
    /// <remarks>
    /// Angabe laut ISO-Norm ISO 3166-1-Alpha-2 
    /// </remarks>
    public enum CountryCode
    {
        /// <summary>
        /// Unknown is the converter's fallback for unmatched country codes.
        /// </summary>
        DE, AT, CH, NL, Unknown
    }
}
