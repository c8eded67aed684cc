/*
 * Page built from compiled XAML that, on Android only, gives its search bar input focus whenever
 * it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Weather
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : BasePage
    {
        public SearchPage()
        {
            // Creates the XAML-declared SearchBar that OnAppearing later focuses, so it must run
            // first.
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                SearchBar.Focus();
            }

            base.OnAppearing();
        }
    }
}
