// Stands in for the FreshMvvm library: the navigation and dialogs a page model uses.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        Task DisplayAlert(string title, string message, string cancel);
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
        Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);
        Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel;
        Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel;
        Task PopPageModel(bool modal = false, bool animate = true);
        Task PopPageModel(object data, bool modal = false, bool animate = true);
        Task PopToRoot(bool animate);
    }

    /// <summary>
    /// Dialogs go through the model's page; pushes and pops go through the default navigation
    /// service.
    /// </summary>
    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        private readonly Page _currentPage;
        private readonly FreshBasePageModel _currentPageModel;

        public PageModelCoreMethods(Page currentPage, FreshBasePageModel currentPageModel)
        {
            _currentPage = currentPage;
            _currentPageModel = currentPageModel;
        }

        /// <summary>
        /// Every push and pop here goes through the service registered under the default name,
        /// whereas FreshMvvm looks up the service named by the current page model's
        /// CurrentNavigationServiceName.
        /// </summary>
        private static IFreshNavigationService Navigation => FreshIOC.Container.Resolve<IFreshNavigationService>(Constants.DefaultNavigationServiceName);

        public Task DisplayAlert(string title, string message, string cancel) => _currentPage.DisplayAlert(title, message, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => _currentPage.DisplayAlert(title, message, accept, cancel);

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) => _currentPage.DisplayActionSheet(title, cancel, destruction, buttons);

        public Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel => PushPageModel<T>(null, false, animate);

        public Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            var pageModel = (FreshBasePageModel)page.BindingContext;
            pageModel.PreviousPageModel = _currentPageModel;
            return Navigation.PushPage(page, pageModel, modal, animate);
        }

        public Task PopPageModel(bool modal = false, bool animate = true) => Navigation.PopPage(modal, animate);

        /// <summary>
        /// This stub calls the previous model's ReverseInit after the pop, and also for null data;
        /// FreshMvvm calls it before popping and skips it when data is null.
        /// </summary>
        public async Task PopPageModel(object data, bool modal = false, bool animate = true)
        {
            await Navigation.PopPage(modal, animate);
            _currentPageModel.PreviousPageModel?.ReverseInit(data);
        }

        public Task PopToRoot(bool animate) => Navigation.PopToRoot(animate);
    }
}
