namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Kenner für Sprache
    /// </summary>
    /// <remarks>
    /// Angabe laut ISO-Norm ISO 639-1
    /// </remarks>
    public enum LangCode
    {
        /// <summary>
        /// Unknown is the converter's fallback for unmatched language codes.
        /// </summary>
        DE,FR,NL, Unknown
    }
}
