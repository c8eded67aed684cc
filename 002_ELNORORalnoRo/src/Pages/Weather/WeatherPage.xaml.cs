using CarouselView.FormsPlugin.Abstractions;
using Mapsui;
using Mapsui.Geometries;
using Mapsui.Projection;
using Mapsui.Providers;
using Mapsui.Styles;
using MR.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Weather
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeatherPage : BasePage
    {

        public WeatherPage() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Highlights the pressed element via its "Selected" visual state; elements whose XAML
        /// defines no such state stay unchanged.
        /// </summary>
        private void Element_OnDown(object sender, DownUpEventArgs e)
        {
            if (sender is VisualElement element)
            {
                VisualStateManager.GoToState(element, "Selected");
            }
        }

        /// <summary>
        /// Returning to "Normal" on release limits the highlight to the press.
        /// </summary>
        private void Element_OnUp(object sender, DownUpEventArgs e)
        {
            if (sender is VisualElement element)
            {
                VisualStateManager.GoToState(element, "Normal");
            }
        }
    }
}
