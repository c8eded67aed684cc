namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Kenner eines für das Land
    /// </summary>
    /// <remarks>
    /// Angabe laut ISO-Norm ISO 3166-1-Alpha-2 
    /// </remarks>
    [Newtonsoft.Json.JsonConverter(typeof(TolerantEnumConverter))]
    public enum CountryCode
    {
        /// <summary>
        /// Unknown is the converter's fallback for unmatched country codes.
        /// </summary>
        DE, AT, CH, NL, Unknown,
        /// <summary>
        /// No country known, the same as Unknown.
        /// </summary>
        InvalidCountry = Unknown
    }
}
