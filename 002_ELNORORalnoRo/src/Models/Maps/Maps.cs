using System.Collections.Generic;
using F = FENRATRA.Weather.Models.Maps;

// The backend's map classes under the app's names; Map's nested members are retyped, so a map
// read from JSON is built of these throughout.
namespace ELNORO.RalnoRo.Models.Maps
{
    public class Map : F.Map
    {
        public new MapType MapType { get; set; }
        public new List<MapData> MapData { get; set; }
    }

    public class MapData : F.MapData
    {
    }

    public class MapType : F.MapType
    {
    }

    /// <summary>
    /// A regional video of a map, as listed and played by the app.
    /// </summary>
    public class MapVideo
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public MapType MapType { get; set; }
    }
}
