/*
 * Code-behind for a compiled XAML page derived from BasePage, adding nothing beyond loading its
 * markup.
 */
using FENRATRA.Weather.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Weather
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StormWarningPage : BasePage
    {
        public StormWarningPage()
        {
            // Fields for named XAML elements stay null until this call has run.
            InitializeComponent();
        }
    }
}
