using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Trend
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrendConfigPage : BasePage
    {
        public TrendConfigPage()
        {
            // Builds the XAML controls; anything touching named elements must come after this.
            InitializeComponent();
        }
    }
}
