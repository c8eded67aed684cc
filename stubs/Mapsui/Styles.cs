// Stands in for Mapsui 2.x's Mapsui.Styles: the symbol style the app sets on a layer.
namespace Mapsui.Styles
{
    public interface IStyle
    {
    }

    public class SymbolStyle : IStyle
    {
        public int BitmapId { get; set; }

        public double SymbolScale { get; set; }

        public Offset SymbolOffset { get; set; }
    }

    public class Offset
    {
        public Offset(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}
