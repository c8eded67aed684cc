/*
 * Xamarin.Forms view whose content and layout come entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TodayScrollerData : ContentView
	{
		public TodayScrollerData()
		{
			// Builds the XAML-defined content, so it must run before anything uses the view.
			InitializeComponent();
		}
	}
}
