/*
 * A page whose XAML is compiled at build time; constructing it just loads that markup.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppNewsPage : BasePage
    {
        public AppNewsPage()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
