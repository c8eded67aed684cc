using System.Collections.Generic;

namespace FENRATRA.Weather.Models.Maps
{
    /// <summary>
    /// selbsterklärend
    /// </summary>
	public class Map
	{
	    /// <summary>
	    /// This MapType is the class in this namespace, not the enum of the same name.
	    /// </summary>
	    public MapType MapType { get; set; }
	    public List<MapData> MapData { get; set; }
	    /// <summary>
	    /// Index of the frame in MapData that is shown.
	    /// </summary>
	    public int Index { get; set; }

    }
}
