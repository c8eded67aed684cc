/*
 * A tab container that sets up the Android tab bar and then, in its constructor, subscribes to
 * app-wide MessagingCenter messages that switch tabs, pop tab stacks to their root or push pages.
 * Tabs are reached by fixed index: 0 for home, logout and location updates, 2 for radar and 4 for
 * login. Every handler runs inside a try block whose catch ignores the exception, so a missing tab
 * index or a failed navigation leaves the screen as it was. Content page updates pick the newest
 * app news entry whose version range fits and whose seen state in ISettings allows it. That entry
 * is then pushed from the first tab's page model, or passed to the news page if it is already
 * showing.
 */
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using System;
using System.Collections.Generic;
using FreshMvvm;
using ELNORO.RalnoRo.PageModels;
using ELNORO.RalnoRo.PageModels.Weather;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.PageModels.More;
using ELNORO.RalnoRo.PageModels.More.Warnings;
using ELNORO.RalnoRo.Interfaces;
using System.Linq;
using Xamarin.Essentials;
using ELNORO.RalnoRo.Models.StormWarning;
using ELNORO.RalnoRo.Models.AndroidWidget;
using Application = Xamarin.Forms.Application;

namespace ELNORO.RalnoRo.Classes
{
    public class TabbedNavigationContainer : FreshTabbedNavigationContainer
    {
        /// <summary>
        /// Settings store whose SeenAppPages list decides whether an app news entry was already
        /// seen.
        /// </summary>
        private readonly ISettings _settings;

        public TabbedNavigationContainer(ISettings settings) :
            base()
        {
            // Android only: swiping between tabs is off, scrolling stays smooth and the tab bar
            // sits at the bottom.
            On<Android>()
                .SetIsSwipePagingEnabled(false)
                .SetIsSmoothScrollEnabled(true)
                .SetToolbarPlacement(ToolbarPlacement.Bottom)
                .SetIsLegacyColorModeEnabled(true);

            // The resource keys "Blue" and "BarBackgroundColorAndroid" must exist and hold Color
            // values, or the constructor throws here.
            if (Device.RuntimePlatform == "Android")
            {
                this.SelectedTabColor = (Color)Application.Current.Resources["Blue"];
                this.UnselectedTabColor = Color.Gray;
                this.BarBackgroundColor = (Color)Application.Current.Resources["BarBackgroundColorAndroid"];
            }

            _settings = settings;

            MessagingCenter.Subscribe<App, WeatherLocation>(this, "WeatherLocationUpdate", (sender, locationItem) =>
            {
                try
                {
                    // The location is sent on again with this container as sender, so subscribers
                    // keyed on TabbedNavigationContainer get it. Then tab 0 is selected and tabs
                    // 0, 1 and 2 are popped to their root.
                    MessagingCenter.Send<TabbedNavigationContainer, WeatherLocation>(this, "WeatherLocationUpdate", locationItem);
                    this.CurrentPage = this.Children[0];
                    Helper.PopToRoot(this.CurrentPage);
                    Helper.PopToRoot(this.Children[1]);
                    Helper.PopToRoot(this.Children[2]);
                }
                catch
                {
                    //Ignore it
                }
            });

            MessagingCenter.Subscribe<App, LocationRequest>(this, "WidgetSearchRequest", async (sender, searchRequest) =>
            {
                // Runs only on Android with a non-null request. All tabs are popped and the first
                // is selected before the search page is pushed. That push goes non-modally through
                // the navigation service registered as "DefaultNavigationServiceName", with the
                // request as init data.
                if (Device.RuntimePlatform == "Android" && searchRequest != null)
                {
                    try
                    {
                        foreach (Page page in Children)
                        {
                            Helper.PopToRoot(page);
                        }

                        this.CurrentPage = this.Children[0];
                        IFreshNavigationService navigationService = FreshIOC.Container.Resolve<IFreshNavigationService>("DefaultNavigationServiceName");
                        Page searchPage = FreshPageModelResolver.ResolvePageModel<SearchPageModel>(searchRequest);
                        await navigationService.PushPage(searchPage, null, modal: false);
                    }
                    catch
                    {
                        //Ignore it
                    }
                }
            });

            MessagingCenter.Subscribe<WelvaZoPageModel>(this, "Login", (sender) =>
            {
                try
                {
                    foreach (Page page in this.Children)
                    {
                        // Every tab except index 4 is popped to root. The selected tab does not
                        // change, so the login tab keeps its stack.
                        if (this.Children.IndexOf(page) != 4) Helper.PopToRoot(page);
                    }
                }
                catch
                {
                    //Ignore it
                }
            });

            MessagingCenter.Subscribe<WelvaZoPageModel>(this, "Logout", (sender) =>
            {
                try
                {
                    // Logout clears every tab stack and then returns to the first tab.
                    foreach (Page page in this.Children)
                    {
                        Helper.PopToRoot(page);
                    }

                    this.CurrentPage = this.Children[0];
                }
                catch
                {
                    //Ignore it
                }
            });

            MessagingCenter.Subscribe<App>(this, "LoginExpired", (s) =>
            {
                try
                {
                    // An expired login resets navigation the same way as a logout.
                    foreach (Page page in this.Children)
                    {
                        Helper.PopToRoot(page);
                    }

                    CurrentPage = Children[0];
                }
                catch
                {
                    //Ignore it
                }
            });

            //Successful password reset requested
            MessagingCenter.Subscribe<App>(this, "PasswordReset", (s) =>
            {
                try
                {
                    foreach (Page page in this.Children)
                    {
                        Helper.PopToRoot(page);
                    }

                    CurrentPage = Children[0];
                }
                catch
                {
                    //Ignore it
                }
            });

            MessagingCenter.Subscribe<App>(this, "GoToLogin", (s) =>
            {
                try
                {
                    // Only selects the login tab without popping it. With fewer than five tabs the
                    // index throws and the message is ignored.
                    CurrentPage = Children[4];
                }
                catch
                {
                    //Ignore it
                }
            });

            MessagingCenter.Subscribe<App>(this, "GoToRadar", (s) =>
            {
                try
                {
                    // Selects the radar tab as it is, without popping its stack.
                    CurrentPage = Children[2];
                }
                catch
                {
                    //Ignore it
                }
            });

            MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, "GoToWarnings", async (s) =>
            {
                try
                {
                    // The push goes through the CoreMethods of a page model resolved for
                    // WeatherPageModel. If that page model is not a BasePageModel, nothing
                    // happens.
                    BasePageModel weatherTabPageModel = FreshPageModelResolver.ResolvePageModel<WeatherPageModel>()?.BindingContext as BasePageModel;

                    if (weatherTabPageModel == null)
                    {
                        return;
                    }

                    await weatherTabPageModel.CoreMethods.PushPageModel<StormWarningPageModel>();
                }
                catch
                {

                }
            });

            MessagingCenter.Subscribe<Xamarin.Forms.Application>(this, "GoToHome", (s) =>
            {
                try
                {
                    // Only the first tab is popped to root; the other tabs keep their stacks.
                    CurrentPage = Children[0];
                    Helper.PopToRoot(CurrentPage);
                }
                catch
                {
                    //Ignore it
                }
            });

            // An open warning level page and an open storm warning page on top of the shown tab are
            // popped first so the new warning does not stack on top of an older one. The
            // subscription is limited to messages from the current Application instance.
            MessagingCenter.Subscribe<Xamarin.Forms.Application, StormWarning>(this, "PushMessage", async (sender, warning) =>
            {
                try
                {
                    BasePageModel weatherTabPageModel = FreshPageModelResolver.ResolvePageModel<WeatherPageModel>()?.BindingContext as BasePageModel;

                    if (weatherTabPageModel == null)
                    {
                        return;
                    }

                    // Only the top page of the selected tab is checked, and only when that tab is
                    // a NavigationPage. Pops are non-modal and not animated.
                    WarningLevelPageModel warningLevelPageModel = (CurrentPage as NavigationPage)?.CurrentPage.BindingContext as WarningLevelPageModel;

                    if (warningLevelPageModel != null)
                    {
                        await warningLevelPageModel.CoreMethods.PopPageModel(false, false);
                    }

                    StormWarningPageModel stormWarningPageModel = (CurrentPage as NavigationPage)?.CurrentPage.BindingContext as StormWarningPageModel;

                    if (stormWarningPageModel != null)
                    {
                        await stormWarningPageModel.CoreMethods.PopPageModel(false, false);
                    }

                    // The new warning is passed as init data and pushed non-modally.
                    await weatherTabPageModel.CoreMethods.PushPageModel<StormWarningPageModel>(warning, false);
                }
                catch
                {

                    //Ignore it
                }
            }, Xamarin.Forms.Application.Current);

            // Content page results from Repository are handled by AppContentPagesUpdated below.
            MessagingCenter.Subscribe<Repository, ServiceResult<List<AppContentPage>>>(this, "AppContentPagesUpdate", AppContentPagesUpdated);
        }

        /// <summary>
        /// Has a side effect: it selects tab 0 first. It returns the page model of the top page in
        /// that tab's navigation stack, or the page's own binding context. The result is null when
        /// that is not a FreshBasePageModel.
        /// </summary>
        private FreshBasePageModel GetCurrPageModel()
        {
            CurrentPage = Children[0];
            FreshBasePageModel pageModel;

            if (CurrentPage is NavigationPage)
            {
                pageModel = (CurrentPage as NavigationPage).CurrentPage.BindingContext as FreshBasePageModel;
            }
            else
            {
                pageModel = CurrentPage.BindingContext as FreshBasePageModel;
            }

            return pageModel;
        }

        #region MessagingCenter Communication

        private void AppContentPagesUpdated(Repository sender, ServiceResult<List<AppContentPage>> result)
        {
            List<AppContentPage> list = null;

            if (result?.Value != null)
            {
                // Only entries whose Type is "AppNews" are candidates; a null result or null Value
                // ends the handler.
                list = result.Value.Where(p => p.Type.Equals("AppNews")).ToList();
            }

            if (list == null)
            {
                return;
            }

            AppContentPage appNewsPage = null;

            // Entries are walked newest first, and the first one that passes the version and seen
            // checks is taken.
            foreach (AppContentPage p in list.OrderByDescending(n => n.Date)) //Get News with highest date
            {
                // An empty or unparsable bound falls back to 1.0.0 or 999.999.999. Example:
                // MinVersion "2.0", MaxVersion "" and app version 2.3.0 give 2.0 <= 2.3.0 <=
                // 999.999.999, so the entry passes.
                Version minVersion = new Version(1, 0, 0); //At least 1.0.0

                if (!string.IsNullOrEmpty(p.MinVersion) && !Version.TryParse(p.MinVersion, out minVersion))
                {
                    minVersion = new Version(1, 0, 0);
                }

                Version maxVersion = new Version(999, 999, 999);

                if (!string.IsNullOrEmpty(p.MaxVersion) && !Version.TryParse(p.MaxVersion, out maxVersion))
                {
                    maxVersion = new Version(999, 999, 999);
                }

                if (AppInfo.Version >= minVersion && AppInfo.Version <= maxVersion)
                {
                    // A null SeenAppPages list gives null here, so the entry counts as never seen
                    // and is taken.
                    SeenAppPage seenAppPage = _settings.SeenAppPages?.FirstOrDefault(s => s.Id == p.Id);

                    if (seenAppPage == null)
                    {
                        appNewsPage = p;
                        break;
                    }

                    // When DontShowAgain is set, the entry is skipped unless ShowAlways is set and
                    // it was last seen before today. Without DontShowAgain, a seen entry is shown
                    // again.
                    if (seenAppPage.DontShowAgain)
                    {
                        if (!p.ShowAlways || seenAppPage.LastSeenDate.Date >= DateTime.Now.Date)
                        {
                            continue;
                        }
                    }

                    appNewsPage = p;
                    break;
                }
            }

            if (appNewsPage == null)
            {
                return;
            }

            // Switches to the first tab, whose page model does the push.
            FreshBasePageModel pageModel = GetCurrPageModel();

            if (pageModel == null)
            {
                return;
            }

            //Check if the app news page is currently shown
            bool appNewsPageIsShown = Helper.AppNewsScreenPushed();

            // When the news screen is already open, it gets the new entry through
            // "AppNewsPageUpdate" instead of a second modal push.
            if (!appNewsPageIsShown)
            {
                pageModel.CoreMethods.PushPageModel<AppNewsPageModel>(appNewsPage, true);
            }
            else
            {
                Xamarin.Forms.MessagingCenter.Send<TabbedNavigationContainer, AppContentPage>(this, "AppNewsPageUpdate", appNewsPage);
            }
        }

        #endregion

    }
}
