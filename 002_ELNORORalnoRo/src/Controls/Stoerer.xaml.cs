/*
 * Code-behind for a grid view, defined in compiled XAML, that adds gesture support through
 * MR.Gestures.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Stoerer : MR.Gestures.Grid
    {
        public Stoerer()
        {
            // Builds the elements declared in the companion XAML file.
            InitializeComponent();
        }
    }
}
