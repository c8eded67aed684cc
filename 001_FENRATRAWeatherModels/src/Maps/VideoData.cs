/*
 * A video URL with a list of region strings; Maps.MapType stores one per CountryCode.
 */
using System.Collections.Generic;

namespace FENRATRA.Weather.Models.Maps
{
	public class VideoData
    { 
        /// <summary>
        /// </summary>
        public string VideoUrl { get; set; }
        /// <summary>
        /// </summary>
        public List<string> Regions { get; set; }
    }
}
