/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarningDwd : ContentView
    {
        public WarningDwd()
        {
            // Builds the XAML-defined elements; they don't exist before this call.
            InitializeComponent();
        }
    }
}
