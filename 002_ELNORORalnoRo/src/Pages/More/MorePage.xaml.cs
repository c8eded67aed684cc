/*
 * Code-behind for a XAML page, compiled at build time and deriving from BasePage, whose
 * constructor only loads its markup.
 */
using FreshMvvm;
using Plugin.PushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace ELNORO.RalnoRo.Pages.More
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : BasePage
    {

        public MorePage()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
