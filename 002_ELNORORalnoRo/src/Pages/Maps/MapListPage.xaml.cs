/*
 * Xamarin.Forms page whose XAML is compiled at build time and loaded when the page is constructed.
 */
using ELNORO.RalnoRo.Models;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapListPage : BasePage
    {
        public MapListPage()
        {
            // Builds the controls declared in the page's XAML, so they exist before any later use.
            InitializeComponent();
        }
    }
}
