// Stands in for Xamarin.CommunityToolkit's XCT: calling Init keeps the toolkit referenced by the app, so that XAML finds its types.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
