/*
 * Turns a page model type into the assembly-qualified name of its page type for FreshMvvm, and
 * prefers a phone-specific page when running on a phone.
 */
using System;
using FreshMvvm;
using Xamarin.Forms;
using ELNORO.RalnoRo.Pages;

namespace ELNORO.RalnoRo.Classes
{
    public class PageModelMapper : IFreshPageModelMapper
    {
        public string GetPageTypeName(Type pageModelType)
        {
            return GetPageName(pageModelType.AssemblyQualifiedName);
        }

        private string GetPageName(string modelName)
        {
			if (Device.Idiom == TargetIdiom.Phone)
			{
                // Namespace parts are replaced before class suffixes, so
                // "App.PageModels.LoginPageModel" becomes "App.Pages.LoginPagePhone". Without a
                // phone type, the fallback yields "App.Pages.LoginPage".
                var pageName = modelName.Replace("PageModels", "Pages").Replace("ViewModels", "Pages").Replace("PageModel", "PagePhone").Replace("ViewModel", "PagePhone");
                
                if (PhonePageExists(pageName))
                    return pageName;
			}
            return modelName.Replace("PageModel", "Page").Replace("ViewModel", "Page");
        }

        private bool PhonePageExists(string pageName)
        {
            return Type.GetType(pageName) != null;
        }
    }
}
