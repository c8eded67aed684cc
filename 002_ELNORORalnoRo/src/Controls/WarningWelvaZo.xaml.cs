/*
 * Code-behind for a XAML-defined Xamarin.Forms view whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarningWelvaZo : ContentView
    {
        public WarningWelvaZo()
        {
            // Creates the children declared in XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
