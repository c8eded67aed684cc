using System.Collections.Generic;

namespace FENRATRA.Weather.Models.StormWarnings
{
    /// <summary>
    /// Warnings near one coordinate. The list may be null when nothing was set.
    /// </summary>
    public class StormWarnings
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public List<StormWarning> Warnings { get; set; }
        /// <summary>
        /// The place the warnings were asked for; the app fills these from its warning config.
        /// </summary>
        public string Name { get; set; }
        public string AdminName { get; set; }
        public string CountryCode { get; set; }
        public string PostalCode { get; set; }
    }
}
