/*
 * Xamarin.Forms page deriving from BasePage, with its XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Favorites
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoritesPage : BasePage
    {
        public FavoritesPage()
        {
            // Builds the XAML-defined controls, which stay null until this runs.
            InitializeComponent();
        }
    }
}
