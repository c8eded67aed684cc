/*
 * Code-behind for a XAML page whose constructor only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.More.Warnings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPage : BasePage
    {
        public InfoPage()
        {
            InitializeComponent();
        }
    }
}
