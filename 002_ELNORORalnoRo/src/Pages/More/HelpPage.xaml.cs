/*
 * Code-behind for a Xamarin.Forms page whose whole layout comes from its compiled XAML.
 */
using ELNORO.RalnoRo.Models;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.More
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage
    {
        public HelpPage()
        {
            // Builds the controls declared in the XAML markup.
            InitializeComponent();
        }
    }
}
