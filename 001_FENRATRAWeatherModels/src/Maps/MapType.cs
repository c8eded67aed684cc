using System.Collections.Generic;

namespace FENRATRA.Weather.Models.Maps
{
    /// <summary>
    /// Art und Aufbau einer Karte
    /// </summary>
	public class MapType
    {
        /// <summary>
        /// </summary>
        public Models.MapType Type { get; set; }
        /// <summary>
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// </summary>
        public string LegendImageWhiteUrl { get; set; }
        /// <summary>
        /// </summary>
        public string LegendImageWhiteScaledUrl { get; set; }
        /// <summary>
        /// </summary>
        public string LegendImageBlueUrl { get; set; }
        /// <summary>
        /// </summary>
        public string LegendImageBlueScaledUrl { get; set; }
        /// <summary>
        /// </summary>
        public bool WelvaZo { get; set; }
        /// <summary>
        /// </summary>
        public string VideoType { get; set; }
        /// <summary>
        /// </summary>
        public Dictionary<CountryCode, VideoData> VideoData { get; set; }
        /// <summary>
        /// The map opens a list of regional videos rather than the map itself.
        /// </summary>
        public bool Children { get; set; }
        /// <summary>
        /// </summary>
        public string GroupName { get; set; }
    }
}
