/*
 * Content view whose whole layout comes from its compiled XAML.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StormWarningPush : ContentView
    {
        public StormWarningPush()
        {
            // Builds the XAML children; named elements exist only afterward.
            InitializeComponent();
        }
    }
}
