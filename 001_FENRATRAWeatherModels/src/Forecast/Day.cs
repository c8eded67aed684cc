using System;
using System.Collections.Generic;

namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Ein Forecast-Tag bestehend aus Basisdaten, Tageszusammenfassungen und Stundends
    /// </summary>	
    public class Day : ICloneable
    {
        /// <summary>
        /// </summary>	
        public DateTime Date { get; set; }
        /// <summary>
        /// </summary>	
        public bool SwissHd { get; set; }
        /// <summary>
        /// </summary>	
        public Overview AllDay { get; set; }
        /// <summary>
        /// </summary>	
        public Overview Morning { get; set; }
        /// <summary>
        /// </summary>	
        public Overview Noon { get; set; }
        /// <summary>
        /// </summary>	
        public Overview Evening { get; set; }
        /// <summary>
        /// </summary>	
        public Astro Astro { get; set; }
        /// <summary>
        /// </summary>	
        public List<Data> Forecast { get; set; }

        /// <summary>
        /// Shallow copy: the lists and the overviews are shared with the source, so assign a new
        /// Forecast list to the clone rather than changing the shared one.
        /// </summary>
        public object Clone() => MemberwiseClone();

    }
}
