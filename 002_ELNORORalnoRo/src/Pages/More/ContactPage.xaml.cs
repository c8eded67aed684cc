/*
 * Code-behind for a page whose layout and content come entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.More
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : BasePage
    {
        public ContactPage()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
