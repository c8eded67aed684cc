namespace ELNORO.RalnoRo.Controls
{
    /// <summary>
    /// The map of the map page; everything it needs is on Mapsui's MapView.
    /// </summary>
    public class ExtendedMapView : Mapsui.UI.Forms.MapView
    {
    }
}
