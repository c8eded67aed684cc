/*
 * View model for the premium account page. It handles login with a card number and password
 * through Helper.CheckUser, handles logout, and opens external pages for password reset and
 * registration. All four commands share the IsBusy flag through SetCommands, which sets the flag
 * and re-queries each command, so every button is disabled while one of them runs. Login and
 * logout broadcast "Login" and "Logout" through MessagingCenter, and SetData fills the greeting
 * and card-number texts from the cached user. Logout also rewrites the cached storm-warning
 * configuration before clearing the login.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Models.StormWarning;
using FreshMvvm;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.PageModels.More
{
    public class WelvaZoPageModel : BasePageModel
    {
        private string _cardnumber;
        /// <summary>
        /// Prefilled in the constructor from the saved login, so a returning user only has to type
        /// the password.
        /// </summary>
        public string Cardnumber
        {
            set
            {
                if (string.Equals(_cardnumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                _cardnumber = value;
                RaisePropertyChanged(nameof(Cardnumber));
            }
            get => _cardnumber;
        }

        private string _password;
        public string Password
        {
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                {
                    return;
                }

                _password = value;
                RaisePropertyChanged(nameof(Password));
            }
            get => _password;
        }

        private string _cardnumberTxt;
        public string CardnumberTxt
        {
            set
            {
                if (string.Equals(_cardnumberTxt, value, StringComparison.Ordinal))
                {
                    return;
                }

                _cardnumberTxt = value;
                RaisePropertyChanged(nameof(CardnumberTxt));
            }
            get => _cardnumberTxt;
        }

        private string _greeting;
        public string Greeting
        {
            set
            {
                if (string.Equals(_greeting, value, StringComparison.Ordinal))
                {
                    return;
                }

                _greeting = value;
                RaisePropertyChanged(nameof(Greeting));
            }
            get => _greeting;
        }

        private string _welcome;
        public string Welcome
        {
            set
            {
                if (string.Equals(_welcome, value, StringComparison.Ordinal))
                {
                    return;
                }

                _welcome = value;
                RaisePropertyChanged(nameof(Welcome));
            }
            get => _welcome;
        }

        /// <summary>
        /// Progress indicators for login and logout. They are reset to false each time the page
        /// appears.
        /// </summary>
        bool _checkingIn;
        public bool CheckingIn
        {
            get => _checkingIn;
            set
            {
                if (_checkingIn == value)
                    return;

                _checkingIn = value;
                RaisePropertyChanged(nameof(CheckingIn));
            }
        }

        bool _checkingOut;
        public bool CheckingOut
        {
            get => _checkingOut;
            set
            {
                if (_checkingOut == value)
                    return;

                _checkingOut = value;
                RaisePropertyChanged(nameof(CheckingOut));
            }
        }

        ICommand _loginTabbed;
        /// <summary>
        /// Reachability is checked first, so no credentials are sent when the service is not
        /// resolvable or not reachable.
        /// </summary>
        public ICommand LoginTabbed => _loginTabbed ?? (_loginTabbed = new Command(async () =>
        {
            CheckingIn = true;
            SetCommands(true);

            IWelvaZoService welvaZoService = FreshIOC.Container.Resolve<IWelvaZoService>();
            if (welvaZoService != null && welvaZoService.IsReachable())
            {
                // The awaited result leads to one of three outcomes: a valid token, a required
                // password reset, or any other failure.
                TokenResult checkUserResult = await Helper.CheckUser(Cardnumber, Password, true);

                if (checkUserResult.TokenValid)
                {
                    MessagingCenter.Send(this, "Login");
                    // The password is cleared in every branch, so it is not kept in the bound
                    // property after an attempt.
                    Password = "";
                    SetCommands(false);
                    SetData();
                }
                else
                {
                    Password = "";
                    SetCommands(false);
                    CheckingIn = false;
                    // In this case the browser opens only if the user chooses the accept button of
                    // the two-button popup.
                    if (checkUserResult.PasswordReset)
                    {
                        ShowSimplePopUp(Lang.GetString("LoginPasswordResetText"), Lang.GetString("PasswordReset"), Lang.GetString("Abbrechen"), Lang.GetString("Neues Passwort notwendig"), async () =>
                        {
                            await Browser.OpenAsync(new System.Uri(Classes.Settings.PaswordResetUrl));
                        });
                    }
                    else
                    {
                        ShowSimplePopUp(Lang.GetString("Bitte überprüfen Sie Kartennummer oder E-Mail und Passwort"), Lang.GetString("Okay"), Lang.GetString("Fehler"), null);
                    }
                }
            }
            else
            {
                SetCommands(false);
                CheckingIn = false;
                ShowSimplePopUp(Lang.GetString("Service nicht erreichbar, bitte stellen Sie sicher, dass eine Verbindung ins Internet besteht"), Lang.GetString("Okay"), Lang.GetString("Fehler"), null);
            }
        }, () => { return !IsBusy; }));

        ICommand _logoutTabbed;
        /// <summary>
        /// Runs synchronously, so the busy state lasts only for the duration of this block.
        /// </summary>
        public ICommand LogoutTabbed => _logoutTabbed ?? (_logoutTabbed = new Command(() =>
        {
            CheckingOut = true;
            SetCommands(true);

            CacheData<List<LocationStormWarningConfig>> cacheConfig = Repository.GetStormWarningConfig();
            // Without cached config the warning cleanup is skipped, but the logout below still
            // happens.
            if (cacheConfig?.Value != null)
            {
                List<LocationStormWarningConfig> watchdogConfig = cacheConfig.Value;
                foreach (LocationStormWarningConfig lswc in watchdogConfig)
                {
                    lswc.WarningsEnabled = false;
                    // Each location's warnings are switched off and its config entries with
                    // LayoutType 1 are removed.
                    lswc.WarningConfig.RemoveAll(c => c.LayoutType == 1);
                }
                // The changed config is saved before the warnings update is requested.
                Repository.SaveStormWarningConfig(watchdogConfig);
                Repository.UpdateStormWarnings(true);
            }

            // The stored login is cleared first, then the "Logout" message is broadcast to
            // subscribers.
            Helper.LogoutUser();
            MessagingCenter.Send(this, "Logout");

            SetCommands(false);
            CheckingOut = false;
        }, () => { return !IsBusy; }));

        ICommand _forgottenTabbed;
        public ICommand ForgottenTabbed => _forgottenTabbed ?? (_forgottenTabbed = new Command(() =>
        {
            // Launcher.OpenAsync is not awaited, so SetCommands(false) runs as soon as the open
            // has started.
            SetCommands(true);
            Launcher.OpenAsync(new Uri("https://idp.example/federation/up/pwreset"));
            SetCommands(false);
        }, () => { return !IsBusy; }));

        ICommand _signOnTabbed;
        public ICommand SignOnTabbed => _signOnTabbed ?? (_signOnTabbed = new Command(() =>
        {
            SetCommands(true);
            Launcher.OpenAsync(new Uri("https://portal.example/de-DE/Registrierung.aspx"));
            SetCommands(false);
        }, () => { return !IsBusy; }));

        /// <summary>
        /// Uses the saved card number when it is non-blank and "" otherwise. The password always
        /// starts empty.
        /// </summary>
        public WelvaZoPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
        {
            Title = lang.GetString("Premium");
            Cardnumber = !string.IsNullOrWhiteSpace(Settings?.Login?.CardNum) ? Settings.Login.CardNum : "";
            Password = "";
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            // The base call runs first so the message subscriptions and warning flag are set. Then
            // the progress flags are reset and the greeting texts are refreshed.
            base.ViewIsAppearing(sender, e);
            CheckingIn = false;
            CheckingOut = false;
            SetData();
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            // Clears the busy state so the commands are enabled when the page is shown again.
            SetCommands(false);
            base.ViewIsDisappearing(sender, e);
        }

        /// <summary>
        /// Reading each command property creates it on first use. ChangeCanExecute then makes bound
        /// buttons re-evaluate the !IsBusy predicate.
        /// </summary>
        void SetCommands(bool isBussy)
        {
            IsBusy = isBussy;
            ((Command)LoginTabbed).ChangeCanExecute();
            ((Command)ForgottenTabbed).ChangeCanExecute();
            ((Command)LogoutTabbed).ChangeCanExecute();
            ((Command)SignOnTabbed).ChangeCanExecute();
        }

        /// <summary>
        /// Fills texts only for a premium login with a cached user. Example: Salutation "Mr" and
        /// LastName "Y" are joined as "Mr Y" and inserted into the "Welcome" format string. Any
        /// exception is swallowed, and the texts keep their previous values.
        /// </summary>
        private void SetData()
        {
            try
            {
                if (Settings.WelvaZo)
                {
                    CacheData<User> uc = Repository.GetUser();
                    if (uc?.Value != null)
                    {
                        Welcome = string.Format(Lang.GetString("Welcome"), uc.Value.Salutation + " " + uc.Value.LastName);
                        CardnumberTxt = string.Format(Lang.GetString("Ihre Kartennr.:"), uc.Value.CardNum);
                    }
                }
            }
            catch { }
        }
    }
}
