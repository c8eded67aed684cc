/*
 * Code-behind for a XAML content view compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WarningHeader : ContentView
	{
		public WarningHeader()
		{
			// Loads the paired XAML markup.
			InitializeComponent();
		}
	}
}
