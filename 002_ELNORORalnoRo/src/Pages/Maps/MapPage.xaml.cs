/*
 * Code-behind for a map page that broadcasts each viewport change through MessagingCenter, with
 * the viewport as payload, once the map view reports its viewport initialized.
 */
using ELNORO.RalnoRo.PageModels.Maps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : BasePage
    {
        /// <summary>
        /// Stays false until ViewportInitialized fires, so viewport changes raised during setup are
        /// not sent.
        /// </summary>
        private bool _viewportInitialized = false;

        public MapPage()
        {
            InitializeComponent();

            mapView.Viewport.ViewportChanged += (sender, args) =>
            {
                // Changes whose sender is not a Mapsui Viewport are ignored.
                if (sender is Mapsui.Viewport viewport && _viewportInitialized)
                {
                    MessagingCenter.Send(this, "MapViewportChanged", viewport);
                }
            };

            mapView.ViewportInitialized += (sender, args) =>
            {
                _viewportInitialized = true;
            };
        }
    }
}
