// Stands in for the FreshMvvm library: the tabbed navigation container.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public static class Constants
    {
        public const string DefaultNavigationServiceName = "DefaultNavigationServiceName";
    }

    public interface IFreshNavigationService
    {
        string NavigationServiceName { get; }
        Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true);
        Task PopPage(bool modal = false, bool animate = true);
        Task PopToRoot(bool animate = true);
    }

    /// <summary>
    /// Tabs, each with a navigation stack of its own. Pushes and pops act on the selected tab; a
    /// modal push shows the page in a navigation page of its own over all tabs.
    /// </summary>
    public class FreshTabbedNavigationContainer : TabbedPage, IFreshNavigationService
    {
        public FreshTabbedNavigationContainer()
        {
            NavigationServiceName = Constants.DefaultNavigationServiceName;
            FreshIOC.Container.Register<IFreshNavigationService>(this, NavigationServiceName);
        }

        public string NavigationServiceName { get; }

        public Page AddTab<T>(string title, string icon, object data = null) where T : FreshBasePageModel
        {
            var tab = new NavigationPage(FreshPageModelResolver.ResolvePageModel<T>(data)) { Title = title, IconImageSource = icon };
            Children.Add(tab);
            return tab;
        }

        public Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true)
        {
            return modal ? CurrentPage.Navigation.PushModalAsync(new NavigationPage(page), animate) : CurrentPage.Navigation.PushAsync(page, animate);
        }

        public Task PopPage(bool modal = false, bool animate = true)
        {
            return modal ? CurrentPage.Navigation.PopModalAsync(animate) : CurrentPage.Navigation.PopAsync(animate);
        }

        public Task PopToRoot(bool animate = true) => CurrentPage.Navigation.PopToRootAsync(animate);
    }
}
