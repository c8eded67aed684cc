// Stands in for the Android platform (Xamarin.Forms.Platform.Android): Forms.Init, and the screen the renderers would draw.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Besides Android's Init it gives the phone and tests what they need to act as its user: run
    /// code on the UI thread with Device.BeginInvokeOnMainThread or Device.InvokeOnMainThreadAsync,
    /// WaitIdle, and the Dialog on screen to Answer.
    /// </summary>
    public static class Forms
    {
        private static readonly List<object> Dialogs = new List<object>();
        private static readonly HashSet<Page> Watched = new HashSet<Page>();
        /// <summary>The phone's main thread: Android runs the app's lifecycle, broadcasts and UI on it.</summary>
        internal static readonly UiThread UiThread = new UiThread();
        private static Application _application;
        private static List<Page> _shown = new List<Page>();
        private static bool _updatePosted;

        public static bool IsInitialized { get; private set; }

        /// <summary>The alert (AlertArguments) or action sheet (ActionSheetArguments) on top of the screen, or null.</summary>
        public static object Dialog
        {
            get
            {
                lock (Dialogs)
                    return Dialogs.LastOrDefault();
            }
        }

        /// <summary>Installs the phone's platform services, with its UI thread.</summary>
        public static void Init(Context context, Bundle bundle)
        {
            if (IsInitialized)
                return;
            // The XAML loader registers itself with DependencyService, which looks in the assemblies
            // loaded when first used: the platform's references have it loaded by then.
            _ = typeof(Xaml.Extensions).Assembly;
            Device.PlatformServices = new AndroidPlatformServices(UiThread);
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            MessagingCenter.Subscribe<Page, AlertArguments>(Dialogs, Page.AlertSignalName, (page, alert) => Show(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dialogs, Page.ActionSheetSignalName, (page, actionSheet) => Show(actionSheet));
            IsInitialized = true;
        }

        /// <summary>
        /// Waits until the UI thread has run all work that is due and the async work started there
        /// has ended (async work that stood still for 10 seconds, or 1 second while a dialog is
        /// shown, is taken to wait for what never comes or for the user); throws what that work
        /// failed with.
        /// </summary>
        public static void WaitIdle() => UiThread.WaitIdle(() => Dialog != null);

        /// <summary>Taps a button of the Dialog: an alert answers whether it is its accept button, an action sheet the button's text.</summary>
        public static void Answer(string button)
        {
            object dialog;
            lock (Dialogs)
            {
                dialog = Dialogs.Last();
                Dialogs.Remove(dialog);
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                if (dialog is AlertArguments alert)
                    alert.SetResult(button == alert.Accept);
                else
                    ((ActionSheetArguments)dialog).SetResult(button);
            });
        }

        /// <summary>
        /// Shows the application as FormsAppCompatActivity.LoadApplication does: the pages on screen
        /// (the top modal page or the main page, down through the current pages of tabs and
        /// navigation stacks) get their platform and Appearing, those that leave it Disappearing.
        /// </summary>
        public static void LoadApplication(Application application)
        {
            _application = application;
            application.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(Application.MainPage)) PostUpdate(); };
            application.ModalPushed += (sender, e) => PostUpdate();
            application.ModalPopped += (sender, e) => PostUpdate();
            PostUpdate();
        }

        /// <summary>Turns the screen between portrait and landscape, as a rotation does: the page on top is laid out again at the turned size.</summary>
        public static void Turn()
        {
            Device.Info.CurrentOrientation = Device.Info.CurrentOrientation.IsLandscape() ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
            PostUpdate();
        }

        internal static void Show(object dialog)
        {
            lock (Dialogs)
                Dialogs.Add(dialog);
        }

        private static void PostUpdate()
        {
            if (_updatePosted)
                return;
            _updatePosted = true;
            Device.BeginInvokeOnMainThread(UpdateScreen);
        }

        private static void UpdateScreen()
        {
            _updatePosted = false;
            var shown = new List<Page>();
            for (var page = _application.NavigationProxy.ModalStack.LastOrDefault() ?? _application.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                shown.Add(page);
                if (page is IPageContainer<Page> && Watched.Add(page))
                    page.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(NavigationPage.CurrentPage)) PostUpdate(); };
            }
            foreach (var page in _shown.Except(shown).Reverse())
                page.SendDisappearing();
            _shown = shown;
            // A navigation page's renderer makes those of its whole stack.
            foreach (var page in shown.OfType<NavigationPage>().SelectMany(n => n.Navigation.NavigationStack))
                page.IsPlatformEnabled = true;
            foreach (var page in shown)
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
            // The page on top fills the screen: its renderer and those of its views lay it out.
            var top = shown.LastOrDefault();
            EnablePlatform(top);
            top?.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
        }

        private static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element)?.LogicalChildren ?? Enumerable.Empty<Element>())
                EnablePlatform(child);
        }
    }
}
