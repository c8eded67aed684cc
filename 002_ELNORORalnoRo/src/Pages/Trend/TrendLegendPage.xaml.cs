/*
 * Code-behind whose only work is building the view declared in its compiled XAML markup.
 */
using ELNORO.RalnoRo.L10n;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Trend
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrendLegendPage
    {

        public TrendLegendPage()
        {
            // Creates the elements declared in XAML; nothing on the page exists before this call.
            InitializeComponent();
        }

  
    }
}
