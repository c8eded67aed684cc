/*
 * Code-behind for a XAML view whose markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.More {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MoreAppsPage {
		public MoreAppsPage() {
			// Builds the controls declared in the XAML markup.
			InitializeComponent();
		}
	}
}
