/*
 * Page deriving from BasePage, with XAML compiled at build time; its constructor only builds the
 * XAML-declared layout.
 */
using FreshMvvm;
using LibVLCSharp.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Maps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoPage : BasePage
    {
        public VideoPage()
        {
            InitializeComponent();
        }
    }
}
