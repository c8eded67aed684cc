/*
 * A Xamarin.Forms view whose content is declared in XAML that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarningNoWelvaZo : ContentView
    {
        public WarningNoWelvaZo()
        {
            // Builds the children declared in XAML; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
