/*
 * Same shape as DarkTheme: a XAML-compiled resource dictionary filled by its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Styles
{
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DefaultTheme : global::Xamarin.Forms.ResourceDictionary
    {
        public DefaultTheme()
        {
            // Populates the entries before any lookup can reach them.
            InitializeComponent();
        }
    }
}
