using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Nutzdaten;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Weather
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeatherPage : BasePage
    {
        /// <summary>
        /// Behaviour lives in the bound view model and XAML handlers; this constructor only builds
        /// the visual tree.
        /// </summary>
        public WeatherPage()
        {
            // Must run first so the XAML-named elements such as StationGrid and its Down/Up
            // handlers exist.
            InitializeComponent();
        }
    }
}
