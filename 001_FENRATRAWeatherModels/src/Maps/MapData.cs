using System;

namespace FENRATRA.Weather.Models.Maps
{
    /// <summary>
    /// Ein Datensatz eines zeitlichen Ablaufs zu einer Karte
    /// </summary>
    public class MapData
    {
        /// <summary>
        /// </summary>
        public string FlatUrl { get; set; }
        /// <summary>
        /// </summary>
		public string TileUrl { get; set; }
        /// <summary>
        /// </summary>
		public DateTime DateTime { get; set; }
	}
}
