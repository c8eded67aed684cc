/*
 * Code-behind for a Xamarin.Forms page built entirely from XAML that is compiled at build time.
 */
using ELNORO.RalnoRo.Models;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.More
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegalInfomationPage
    {
        public LegalInfomationPage()
        {
            // Creates the page's markup-defined view before anything else touches it.
            InitializeComponent();
        }
    }
}
