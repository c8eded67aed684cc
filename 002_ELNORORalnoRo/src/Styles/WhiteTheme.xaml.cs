/*
 * Backs a XAML-compiled resource dictionary whose entries load on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhiteTheme : ResourceDictionary
    {
        public WhiteTheme()
        {
            // Fills the dictionary from its XAML; skipping this leaves it empty.
            InitializeComponent();
        }
    }
}
