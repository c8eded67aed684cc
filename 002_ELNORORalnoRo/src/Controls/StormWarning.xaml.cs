/*
 * Xamarin.Forms view whose content is declared in XAML and compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ELNORO.RalnoRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StormWarning : ContentView
    {
        public StormWarning()
        {
            // Builds the children declared in XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
