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
    }
}
