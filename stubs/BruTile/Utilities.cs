// Stands in for BruTile's Utilities (the served BruTile 6.0.0 has no netstandard2.0 build).
using System.IO;

namespace BruTile
{
    public static class Utilities
    {
        public static byte[] ReadFully(Stream input)
        {
            using (var memory = new MemoryStream())
            {
                input.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
