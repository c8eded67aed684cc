// Stands in for Mapsui 2.x's bitmap registry: it keeps the bitmaps that symbols name by id.
using System.Collections.Generic;

namespace Mapsui.Rendering
{
    public class BitmapRegistry
    {
        private readonly List<object> _bitmaps = new List<object>();

        public static BitmapRegistry Instance { get; } = new BitmapRegistry();

        public int Register(object bitmap)
        {
            lock (_bitmaps)
            {
                _bitmaps.Add(bitmap);
                return _bitmaps.Count - 1;
            }
        }
    }
}
