using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Weather
{
	/// <summary>
	/// Страница со списком метеостанций
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WeatherStationsPage : BasePage {
		public WeatherStationsPage() {
			// Builds the XAML tree; the x:Reference Page bindings resolve only here.
			InitializeComponent();
		}
	}
}
