/*
 * Code-behind for a XAML-defined page deriving from BasePage, with no logic beyond loading its
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ELNORO.RalnoRo.Pages;

namespace ELNORO.RalnoRo.Pages.More.Warnings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarningLevelPage : BasePage
    {
        public WarningLevelPage()
        {
            // Builds the XAML-declared elements, which are created here and do not exist before
            // this call.
            InitializeComponent();
        }
    }
}
