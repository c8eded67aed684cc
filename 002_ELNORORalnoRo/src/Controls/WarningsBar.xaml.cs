/*
 * Code-behind for a gesture-aware stack layout whose content comes from its compiled XAML.
 */
using System.Dynamic;
using MR.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarningsBar : MR.Gestures.StackLayout
    {
        public WarningsBar()
        {
            InitializeComponent();
        }
    }
}
