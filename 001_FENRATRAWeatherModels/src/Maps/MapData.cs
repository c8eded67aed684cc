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
        /// <summary>
        /// True for a forecast frame, false for a measured one.
        /// </summary>
		public bool Forecast { get; set; }
        /// <summary>
        /// Playback stops at this frame.
        /// </summary>
		public bool Stop { get; set; }
        /// <summary>
        /// </summary>
		public string DateText { get; set; }
	}
}
