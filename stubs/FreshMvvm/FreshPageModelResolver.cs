// Stands in for the FreshMvvm library: the page model resolver.
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IFreshPageModelMapper
    {
        string GetPageTypeName(Type pageModelType);
    }

    public static class FreshPageModelResolver
    {
        public static IFreshPageModelMapper PageModelMapper { get; set; }

        /// <summary>
        /// Builds a page model and the page its type name maps to, both from the container, hands
        /// initData to the model's Init and binds the page to the model.
        /// </summary>
        public static Page ResolvePageModel<T>(object initData = null) where T : FreshBasePageModel
        {
            var pageModel = (FreshBasePageModel)FreshIOC.Container.Resolve(typeof(T));
            var page = (Page)FreshIOC.Container.Resolve(Type.GetType(PageModelMapper.GetPageTypeName(typeof(T)), true));
            pageModel.WireEvents(page);
            pageModel.Init(initData);
            page.BindingContext = pageModel;
            return page;
        }
    }
}
