/*
 * Code-behind for a ContentView whose layout comes from build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TodayScrollerDay : ContentView
    {
        public TodayScrollerDay()
        {
            // Builds the view's content from its XAML markup.
            InitializeComponent();
        }
    }
}
