using FENRATRA.Weather.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Weather {
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class WeatherDetailPage : BasePage {
        public WeatherDetailPage() {
            // Builds the page from its compiled markup; named elements exist only afterward.
            InitializeComponent();
        }
    }
}
