/*
 * A settings page derived from BasePage whose XAML layout is compiled at build time.
 */
using ELNORO.RalnoRo.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.More
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BasePage
    {
        public SettingsPage()
        {
            // Builds the controls declared in the page's XAML; named elements are unset before
            // this call.
            InitializeComponent();
        }
    }
}
