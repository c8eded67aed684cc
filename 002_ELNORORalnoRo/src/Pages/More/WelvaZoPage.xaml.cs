/*
 * A page that lets the user toggle masking of the Password entry, swapping the tapped image's icon
 * to match.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.More
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelvaZoPage : BasePage
    {
        public WelvaZoPage()
        {
            InitializeComponent();
        }

        void ShowHidePass(System.Object sender, System.EventArgs e)
        {
            // The sender must be an Image, or the cast on the next line throws.
            Password.IsPassword = !Password.IsPassword;
            ((Image)sender).Source = Password.IsPassword ? "ShowPass.png" : "HidePass.png";
        }
    }
}
