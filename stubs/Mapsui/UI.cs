// Stands in for Mapsui 2.x's navigator, which the map view hands to Map.Home.
using Mapsui.Geometries;

namespace Mapsui.UI
{
    public interface INavigator
    {
        void NavigateTo(Point center, double resolution, long duration = 0);
    }
}
