/*
 * Code-behind for a compiled XAML page built on BasePage.
 */
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapDateListPage : BasePage
    {
        public MapDateListPage()
        {
            // Builds the controls declared in this page's XAML.
            InitializeComponent();
        }
    }
}
