/*
 * Shows an HTML content page in a modal, lets the user opt out of seeing it again, and records the
 * visit in settings on close. Init, or an "AppNewsPageUpdate" message sent while the view is
 * visible, passes an AppContentPage to UpdateData. UpdateData resets the opt-out state, wraps the
 * content in an HTML body and keeps the page. CloseTabbedCommand inserts or updates a SeenAppPage
 * entry by Id, writes the list back to Settings and pops the modal. WebNavigateCommand sends links
 * to the browser or system launcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Essentials;


namespace ELNORO.RalnoRo.PageModels
{
    class AppNewsPageModel : BasePageModel
    {
        #region Publics
        private string _closeButtonText;
        public string CloseButtonText
        {
            get { return _closeButtonText; }
            set
            {
                if (string.Equals(_closeButtonText, value, StringComparison.Ordinal))
                    return;
                _closeButtonText = value;
                RaisePropertyChanged("CloseButtonText");
            }
        }
        #endregion

        #region Publics
        private string _closeText;
        public string CloseText
        {
            get { return _closeText; }
            set
            {
                if (string.Equals(_closeText, value, StringComparison.Ordinal))
                    return;
                _closeText = value;
                RaisePropertyChanged("CloseText");
            }
        }
        #endregion

        #region Commands

        private ICommand _closeTabbedCommand;
        /// <summary>
        /// Created lazily on first access and then reused. Recording is skipped when no page has
        /// been set yet, and a missing stored list starts empty.
        /// </summary>
        public ICommand CloseTabbedCommand => _closeTabbedCommand ?? (_closeTabbedCommand = new Command(async () =>
        {
            if (_appContentPage != null)
            {
                var seenPages = Settings.SeenAppPages;

                if (seenPages == null)
                {
                    seenPages = new List<SeenAppPage>();
                }

                // Entries are matched by Id, so a page seen before is updated in place and not
                // added twice.
                var knownPage = seenPages.FirstOrDefault(p => p.Id == _appContentPage.Id);

                if (knownPage == null)
                {
                    knownPage = new SeenAppPage()
                    {
                        Id = _appContentPage.Id,
                        PageDate = _appContentPage.Date,
                        LastSeenDate = DateTime.Now,
                        DontShowAgain = DontShowPageAgain
                    };

                    seenPages.Add(knownPage);
                }
                else
                {
                    knownPage.PageDate = _appContentPage.Date;
                    knownPage.LastSeenDate = DateTime.Now;
                    knownPage.DontShowAgain = DontShowPageAgain;
                }

                // The list is assigned back as a whole so Settings receives the changed entries.
                Settings.SeenAppPages = seenPages;
            }

            // The modal is closed even when nothing was recorded.
            await CoreMethods.PopPageModel(null, modal: true, animate: true);
        }));
        #endregion
        #region Publics

        #region Private
        private string _pageHtml;
        private string _dontShowPageAgainText;
        private bool _dontShowPageAgain;
        private ELNORO.RalnoRo.Models.AppContentPage _appContentPage;
        private bool _showDontShowPageAgain;

        public string PageHtml
        {
            get { return _pageHtml; }
            set
            {
                if (string.Equals(_pageHtml, value, StringComparison.Ordinal))
                    return;
                _pageHtml = value;
                RaisePropertyChanged("PageHtml");
            }
        }
        public string DontShowPageAgainText
        {
            get { return _dontShowPageAgainText; }
            set
            {
                if (string.Equals(_dontShowPageAgainText, value, StringComparison.Ordinal))
                    return;
                _dontShowPageAgainText = value;
                RaisePropertyChanged("DontShowPageAgainText");
            }
        }
        public bool DontShowPageAgain
        {
            get { return _dontShowPageAgain; }
            set
            {
                if (_dontShowPageAgain == value)
                    return;
                _dontShowPageAgain = value;
                RaisePropertyChanged("DontShowPageAgain");
            }
        }
        public bool ShowDontShowPageAgain
        {
            get { return _showDontShowPageAgain; }
            set
            {
                if (_showDontShowPageAgain == value)
                    return;
                _showDontShowPageAgain = value;
                RaisePropertyChanged("ShowDontShowPageAgain");
            }
        }
        #endregion
        #endregion

        #region Commands

        private ICommand _webNavigateCommand;
        public ICommand WebNavigateCommand => _webNavigateCommand ?? (_webNavigateCommand = new Command<WebNavigatingEventArgs>(
            (param) =>
            {
                // Only absolute URLs are handled, while null or relative targets fall through and
                // the WebView navigates normally.
                if (param != null && Uri.TryCreate(param.Url, UriKind.Absolute, out Uri uri))
                {
                    // file URLs stay inside the WebView, so locally loaded content keeps
                    // rendering.
                    if (uri.Scheme != Uri.UriSchemeFile)
                    {
                        // If link is an intern page or webpage
                        if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp)
                        {
                            Browser.OpenAsync(new Uri(param.Url));
                        }
                        // For mailadresses, phone numbers etc. launch with fitting app
                        else
                        {
                            Launcher.OpenAsync(new Uri(param.Url));
                        }

                        // Cancelling stops the WebView from loading a link that has already been
                        // handed to another app.
                        param.Cancel = true;
                    }
                }
            }, (param) => { return true; }));
        #endregion
        public AppNewsPageModel(
            ISettings settings,
            IBoilerPlate boilerPlate,
            IRepository repository,
            IResources lang
        ) : base(settings, boilerPlate, repository, lang)
        {
            Title = "Agrar Wetter";
            CloseText = "Schließen";
            DontShowPageAgainText = "Hinweis in Zukunft nicht mehr anzeigen";

            // These starting values match what UpdateData resets on every new page.
            ShowDontShowPageAgain = true;
            DontShowPageAgain = false;
        }
        public override void Init(object initData)
        {
            try
            {
                // A non-null value that is not an AppContentPage makes the cast throw. The
                // exception is swallowed, and the constructor defaults stay.
                if (initData != null)
                {
                    UpdateData((ELNORO.RalnoRo.Models.AppContentPage)initData);
                }
            }
            catch (Exception)
            {
            }
        }
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            // The update message is received only while the view is on screen.
            InitMessages(true);
            base.ViewIsAppearing(sender, e);
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            InitMessages(false);
            base.ViewIsDisappearing(sender, e);
        }

        #region Private Helpers
        private void InitMessages(bool subscribe)
        {
            if (subscribe)
            {
                // The callback fires only for messages with exactly this name whose sender is
                // typed as TabbedNavigationContainer and whose payload is an AppContentPage.
                MessagingCenter.Subscribe<RalnoRo.Classes.TabbedNavigationContainer, ELNORO.RalnoRo.Models.AppContentPage>(this, "AppNewsPageUpdate", (sender, result) =>
                {
                    UpdateData(result);
                });
            }
            else
            {
                // Unsubscribing on disappear keeps a hidden page model from reacting to updates.
                MessagingCenter.Unsubscribe<RalnoRo.Classes.TabbedNavigationContainer, ELNORO.RalnoRo.Models.AppContentPage>(this, "AppNewsPageUpdate");
            }
        }
        private void UpdateData(ELNORO.RalnoRo.Models.AppContentPage appContentPage)
        {
            try
            {
                // Reset on every update so a choice ticked for an earlier page does not carry
                // over.
                ShowDontShowPageAgain = true;
                DontShowPageAgain = false;

                if (appContentPage != null)
                {
                    _appContentPage = appContentPage;
                    // Pages flagged ShowAlways hide the opt-out option.
                    ShowDontShowPageAgain = !_appContentPage.ShowAlways;
                    PageHtml = RalnoRo.Classes.Helper.AddHtmlBody(_appContentPage.Content, _appContentPage.StyleSheet);
                }
                else
                {
                    // A null page stores an empty AppContentPage so that _appContentPage is no
                    // longer null, and closing then records an entry under its default Id.
                    _appContentPage = new Models.AppContentPage();
                    PageHtml = "";
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
