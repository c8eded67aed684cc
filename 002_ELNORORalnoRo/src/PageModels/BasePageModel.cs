/*
 * Shared base view model for the app's pages. It holds the injected settings, repository, language
 * resources and boilerplate service, and exposes change-notifying properties for the title, back
 * title, busy and refresh flags and a warnings flag. While a page is visible, it listens through
 * MessagingCenter for login-expired, password-reset and storm-warning-update messages, and it
 * stops listening when the page disappears, so subclasses that override either hook must call
 * base. Warnings is recomputed from the repository's cached storm warnings when the page appears
 * and on every update message, but only for a fixed set of page types. Commands are created on
 * first read and cached in fields, so bindings always get the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Pages.Favorites;
using ELNORO.RalnoRo.Pages.Maps;
using ELNORO.RalnoRo.Pages.More;
using ELNORO.RalnoRo.Pages.Trend;
using ELNORO.RalnoRo.Pages.Weather;
using FreshMvvm;
using MR.Gestures;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.PageModels
{
    public class BasePageModel : FreshBasePageModel
    {
        /// <summary>
        /// Injected services shared with subclasses; they are assigned once in the constructor and
        /// never replaced.
        /// </summary>
        protected IBoilerPlate BoilerPlate;
        protected IRepository Repository;
        protected IResources Lang;
        protected bool MessagesSubscribed;

        private bool _warnings;
        /// <summary>
        /// Drives the warning bar. The setter raises PropertyChanged only on a real change, so
        /// recomputing the same result twice does not re-notify the view.
        /// </summary>
        public bool Warnings
        {
            set
            {
                if (_warnings == value) return;
                _warnings = value;
                RaisePropertyChanged(nameof(Warnings));
            }
            get => _warnings;
        }

        private string _title;
        /// <summary>
        /// Uses an ordinal comparison, so "Kontakt" to "kontakt" counts as a change and notifies,
        /// while null to null does not.
        /// </summary>
        public string Title { set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }

                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
            get => _title; }

        private string _backTitle;
        public string BackTitle { set
            {
                if (string.Equals(_backTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                _backTitle = value;
                RaisePropertyChanged(nameof(BackTitle));
            }
            get => _backTitle; }

        private ISettings _settings;
        public ISettings Settings
        {
            set
            {
                // Equals falls back to reference equality unless the ISettings implementation
                // overrides it.
                if (Equals(_settings, value)) return;
                _settings = value;

                RaisePropertyChanged(nameof(Settings));
            }
            get => _settings;
        }

        public string Icon => "icon_login.png";


        /// <summary>
        /// lang must be non-null because BackTitle is resolved from it right away. Settings is
        /// assigned through its property so the binding is notified.
        /// </summary>
        public BasePageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang)
        {
            Settings = settings;
            BoilerPlate = boilerPlate;

            Repository = repository;
            Lang = lang;
            BackTitle = lang.GetString("zurück");
        }

        protected bool _isBusy = false;
        /// <summary>
        /// Subclass commands read this flag in their CanExecute predicates to disable buttons while
        /// work runs.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (_isBusy == value) return;
                if (Equals(_isBusy, value))
                    return;
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        protected bool _isDataRefershing = false;
        /// <summary>
        /// Separate from IsRefreshing, so a view can bind each flag to its own indicator. It
        /// follows the same notify-on-change pattern.
        /// </summary>
        public bool IsDataRefreshing
        {
            get
            {
                return _isDataRefershing;
            }
            set
            {
                if (_isDataRefershing == value) return;
                if (Equals(_isDataRefershing, value))
                    return;
                _isDataRefershing = value;
                RaisePropertyChanged(nameof(IsDataRefreshing));
            }
        }

        protected bool _isRefershing = false;
        public bool IsRefreshing
        {
            get
            {
                return _isRefershing;
            }
            set
            {
                if (_isRefershing == value) return;
                if (Equals(_isRefershing, value))
                    return;
                _isRefershing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }

        ICommand _warningsTapped;
        /// <summary>
        /// Broadcasts "GoToWarnings" with the Application as sender. Only subscribers registered
        /// for that sender type and message receive it.
        /// </summary>
        public ICommand WarningsTapped => _warningsTapped ?? (_warningsTapped = new Command(() =>
        {
            MessagingCenter.Send(Application.Current, "GoToWarnings");
        }));

        ICommand _stoererTabbedCommand;
        /// <summary>
        /// The sender is cast to App, so subscribers registered with an App sender type receive the
        /// message.
        /// </summary>
        public ICommand StoererTabbedCommand => _stoererTabbedCommand ?? (_stoererTabbedCommand = new Command(() =>
        {
            MessagingCenter.Send((App)Application.Current, "GoToLogin");
        }));

        ICommand _stoererDownCommand;
        /// <summary>
        /// Press feedback: on touch-down a Grid sender gets the tap background colour from the app
        /// resources, and StoererUpCommand restores the normal colour on release. Senders that are
        /// not a Grid are ignored.
        /// </summary>
        public ICommand StoererDownCommand => _stoererDownCommand ?? (_stoererDownCommand = new Command<DownUpEventArgs>((item) =>
        {
            if (item.Sender is Xamarin.Forms.Grid sender)
            {
                sender.BackgroundColor = (Color)Application.Current.Resources["TapWelvaZoHeaderBackgroundColor"];
            }
        }));

        ICommand _stoererUpCommand;
        public ICommand StoererUpCommand => _stoererUpCommand ?? (_stoererUpCommand = new Command<DownUpEventArgs>((item) =>
        {
            if (item.Sender is Xamarin.Forms.Grid sender)
            {
                sender.BackgroundColor = (Color)Application.Current.Resources["WelvaZoHeaderBackgroundColor"];
            }
        }));

        /// <summary>
        /// async void, so the caller continues before the alert closes. The callback runs only
        /// after the user dismisses the one-button alert.
        /// </summary>
        protected async void ShowSimplePopUp(string text, string buttonText, string headline, Action callback = null)
        {
            await CoreMethods.DisplayAlert(headline, text, buttonText);
            callback?.Invoke();
        }

        /// <summary>
        /// Two-button variant, chosen when four strings are passed. The callback runs only when the
        /// accept button is chosen, and cancelling does nothing.
        /// </summary>
        protected async void ShowSimplePopUp(string text, string acceptButtonText, string cancelButtonText, string headline, Action callback = null)
        {
            if (await CoreMethods.DisplayAlert(headline, text, acceptButtonText, cancelButtonText))
            {
				if (callback != null) callback.Invoke();
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Subscribed on every appearance and removed in ViewIsDisappearing, so each message
            // has at most one live handler while the page is shown.
            MessagingCenter.Subscribe<App>(this, "LoginExpired", (App s) =>
            {
                ShowSimplePopUp(Lang.GetString("LoginExpiredText"), Lang.GetString("Okay"), Lang.GetString("Anmeldung"), null);
            });

            MessagingCenter.Subscribe<App>(this, "PasswordReset", (App s) =>
            {
                ShowSimplePopUp(Lang.GetString("LoginPasswordResetText"), Lang.GetString("PasswordReset"), Lang.GetString("Abbrechen"), Lang.GetString("Neues Passwort notwendig"), async () =>
                {
                    // The URL comes from the static Classes.Settings type, not from the Settings
                    // property of this class.
                    await Browser.OpenAsync(new System.Uri(Classes.Settings.PaswordResetUrl));
                });
            });

            // The bool payload is ignored, and any update triggers a full recomputation from the
            // cache.
            MessagingCenter.Subscribe<Repository, bool>(this, "StormWarningsUpdate", (Repository mSender, bool status) =>
            {
                SetWarningData();
            });

            // Computes the flag once on appearance so the bar reflects cached data without waiting
            // for an update message.
            SetWarningData();
        }

        private void SetWarningData()
        {
            // On pages outside the list, Warnings keeps its previous value, which is false unless
            // it was set earlier.
            if (ShouldShowWarningBar() == false)
                return;

            var stormWarnings = Repository.GetStormWarnings()?.Value;
            // True when any warning across all locations is still valid. Example: ValidTo is 12:00
            // UTC and the device is at UTC+2, which gives 14:00 local; with the time now 13:30
            // local the result is true. A missing cache value or an empty list gives false.
            Warnings = stormWarnings != null && stormWarnings.SelectMany(ws => ws.Warnings).Any(w => w.ValidTo.ToLocalTime() >= DateTime.Now);
        }

        /// <summary>
        /// Uses exact type equality, so a subclass of a listed page does not match.
        /// </summary>
        private bool ShouldShowWarningBar()
        {
            object currentPage = CurrentPage;
            var solutionPages = new List<object>();
            solutionPages.Add(typeof(WeatherStationsPage));
            solutionPages.Add(typeof(WeatherPage));
            solutionPages.Add(typeof(WeatherDetailPage));
            solutionPages.Add(typeof(WeatherTrendPage));
            solutionPages.Add(typeof(MorePage));
            solutionPages.Add(typeof(MapSubListPage));
            solutionPages.Add(typeof(MapListPage));
            solutionPages.Add(typeof(FavoritesPage));

            foreach (var page in solutionPages)
            {
                if(currentPage.GetType() == (Type)page)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            // Removes all three subscriptions before the base hook runs, mirroring
            // ViewIsAppearing.
            MessagingCenter.Unsubscribe<App>(this, "LoginExpired");
            MessagingCenter.Unsubscribe<App>(this, "PasswordReset");
            MessagingCenter.Unsubscribe<Repository, bool>(this, "StormWarningsUpdate");

            base.ViewIsDisappearing(sender, e);
        }
    }
}
