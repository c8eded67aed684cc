/*
 * Code-behind for a Xamarin.Forms page with build-time compiled XAML and no added behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.More.Warnings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigPage : BasePage
    {
        public ConfigPage()
        {
            // Loads the XAML-declared layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
