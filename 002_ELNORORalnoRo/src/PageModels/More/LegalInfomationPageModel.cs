/*
 * Shows the legal texts as a swipeable set of HTML pages built from the repository's terms list.
 * The order is imprint, privacy statement, one terms page chosen by the WelvaZo setting, usage
 * terms, then any number of additional entries. Entries are matched by ChannelType, and a missing
 * entry yields a placeholder page rather than shifting the order. Pages are built in Init and
 * rebuilt on each TermsAndConditionsUpdate message, which is subscribed on appearing and
 * unsubscribed on disappearing. Link taps inside the pages go through WebNavigateCommand.
 */
namespace ELNORO.RalnoRo.PageModels.More
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using AppServices;
    using Classes;
    using Interfaces;
    using Models;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class LegalInfomationPageModel : BasePageModel
    {
        int _carouselViewPosition;
        ObservableCollection<HtmlWebViewSource> _pages;
        ICommand _webNavigateCommand;

        public int CarouselViewPosition
        {
            get => _carouselViewPosition;
            set
            {
                if (_carouselViewPosition == value)
                {
                    return;
                }
                _carouselViewPosition = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<HtmlWebViewSource> Pages
        {
            get => _pages;
            set
            {
                if (Equals(_pages, value))
                {
                    return;
                }

                _pages = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A URL containing #impressum moves the carousel to index 0, where the imprint always
        /// sits. This check runs first because that link is itself an absolute non-file URL and
        /// would otherwise reach the second branch. Any other absolute URL whose scheme is not
        /// file, for example https, opens through Launcher. Both branches cancel the in-view
        /// navigation. Relative or file URLs, and a null argument, fall through so the WebView
        /// navigates normally.
        /// </summary>
        public ICommand WebNavigateCommand
        {
            get => _webNavigateCommand ??
                   (_webNavigateCommand = new Command<WebNavigatingEventArgs>(param =>
                   {
                       if (param != null && param.Url.Contains("#impressum"))
                       {
                           CarouselViewPosition = 0;
                           param.Cancel = true;
                       }
                       else if (param != null && Uri.TryCreate(param.Url, UriKind.Absolute, out var uriResult) && uriResult.Scheme != Uri.UriSchemeFile)
                       {
                           Launcher.OpenAsync(new Uri(param.Url));
                           param.Cancel = true;
                       }
                   }));
        }

        public LegalInfomationPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
        {
            this.Title = this.Lang.GetString("Rechtliches");
        }

        #region Life cycle methods

        public override void Init(object initData)
        {
            this.UpdateData();
        }

        /// <summary>
        /// InitMessages runs before the update request so the TermsAndConditionsUpdate handler,
        /// which rebuilds the pages, is registered when the repository posts that message. The
        /// update is requested only when Settings.TermsAndConditions is false.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            this.InitMessages(true);

            if (!this.Settings.TermsAndConditions)
            {
                this.Repository.UpdateTermsAndConditions(true);
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            this.InitMessages(false);

            base.ViewIsDisappearing(sender, e);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Resets the carousel to the first page before replacing Pages, so every rebuild starts on
        /// the imprint. A null terms list gives four placeholder pages and no additional pages.
        /// </summary>
        private void UpdateData()
        {
            var termsAndConditions = this.Repository.GetTermsAndConditions()?.Value;

            this.CarouselViewPosition = 0;

            var items = new List<HtmlWebViewSource>
            {
                new HtmlWebViewSource{Html = this.GetImprint(termsAndConditions)},
                new HtmlWebViewSource{Html = this.GetPrivacyStatement(termsAndConditions)},
                new HtmlWebViewSource{Html = this.Settings.WelvaZo ? this.GetWelvaZoTermsAndConditions(termsAndConditions) : this.TermsAndConditions(termsAndConditions)},
                new HtmlWebViewSource{Html = this.Nutzung(termsAndConditions)}
            };

            var additionalTerms = this.GetAdditionalTerms(termsAndConditions);

            if (additionalTerms != null)
            {
                items.AddRange(additionalTerms);
            }

            this.Pages = new ObservableCollection<HtmlWebViewSource>(items);
        }

        private string GetImprint(List<Terms> list)
        {
            var item = list?.FirstOrDefault(e => e.ChannelType.Equals("Imprint"));
            // The entry's Name becomes the heading, followed by its Text. A null list or no
            // Imprint entry gives the localized placeholder text instead.
            return Helper.AddHtmlBodyUtf8(item != null ? $"<h1>{item.Name}</h1>{item.Text}<p>" : this.Lang.GetString("Wird aktualisiert..."));
        }

        private string GetPrivacyStatement(List<Terms> list)
        {
            var item = list?.FirstOrDefault(e => e.ChannelType.Equals("Privacy"));

            // Unlike the other pages, this one needs a non-null Text and not just a matching
            // entry. The [#Impressum#] marker in LinkText becomes a link whose URL ends in
            // #impressum, which WebNavigateCommand turns into a jump to the imprint. A null
            // LinkText adds nothing.
            return Helper.AddHtmlBodyUtf8(item?.Text != null ? $"<h1>{item.Name}</h1>{item.LinkText?.Replace("[#Impressum#]", "<a href=\"some://dummy/url/#impressum\">" + this.Lang.GetString("Impressum") + "</a>")}{ item.Text }" : this.Lang.GetString("Wird aktualisiert..."));
        }

        /// <summary>
        /// UpdateData uses this instead of the AGBfrei page when Settings.WelvaZo is true. It reads
        /// the PlattformAGB entry.
        /// </summary>
        private string GetWelvaZoTermsAndConditions(List<Terms> list)
        {
            var item = list?.FirstOrDefault(e => e.ChannelType.Equals("PlattformAGB"));
            return Helper.AddHtmlBodyUtf8(item != null ? $"<h1>{item.Name}</h1>{item.Text}" : this.Lang.GetString("Wird aktualisiert..."));
        }

        private string TermsAndConditions(List<Terms> list)
        {
            var item = list?.FirstOrDefault(e => e.ChannelType.Equals("AGBfrei"));
            return Helper.AddHtmlBodyUtf8(item != null ? $"<h1>{item.Name}</h1>{item.Text}" : this.Lang.GetString("Wird aktualisiert..."));
        }

        private string Nutzung(List<Terms> list)
        {
            var item = list?.FirstOrDefault(e => e.ChannelType.Equals("Nutzungsbedingungen"));
            return Helper.AddHtmlBodyUtf8(item != null ? $"<h1>{item.Name}</h1>{item.Text}" : this.Lang.GetString("Wird aktualisiert..."));
        }

        /// <summary>
        /// Returns null rather than an empty list when the terms list is null or holds no Addition
        /// entries, which is why UpdateData checks for null. The list is created on the first match
        /// and keeps the entries in their original order.
        /// </summary>
        private List<HtmlWebViewSource> GetAdditionalTerms(List<Terms> list)
        {
            var additonalTerms = list?.Where(e => e.ChannelType.Equals("Addition"));
            List<HtmlWebViewSource> addition = null;

            if (additonalTerms != null)
            {
                foreach (var item in additonalTerms)
                {
                    if (addition == null)
                    {
                        addition = new List<HtmlWebViewSource>();
                    }

                    addition.Add(new HtmlWebViewSource
                    {
                        Html = Helper.AddHtmlBodyUtf8($"<h1>{item.Name}</h1>{item.Text}<p>")
                    });
                }
            }

            return addition;
        }

        /// <summary>
        /// MessagesSubscribed stops a second subscription if the view appears again without
        /// disappearing first. Unsubscribing clears the flag so the next appearance subscribes
        /// again. A GoToImprint message moves the carousel to the imprint at index 0.
        /// </summary>
        private void InitMessages(bool subscribe)
        {
            if (subscribe)
            {
                if (this.MessagesSubscribed)
                {
                    return;
                }

                MessagingCenter.Subscribe<Repository, bool>(this, "TermsAndConditionsUpdate", (sender, result) =>
                {
                    this.UpdateData();
                });

                MessagingCenter.Subscribe<Terms, string>(this, "GoToImprint", (sender, result) =>
                {
                    this.CarouselViewPosition = 0;
                });

                this.MessagesSubscribed = true;
            }
            else
            {
                MessagingCenter.Unsubscribe<Repository, bool>(this, "TermsAndConditionsUpdate");
                MessagingCenter.Unsubscribe<Terms, string>(this, "GoToImprint");

                this.MessagesSubscribed = false;
            }
        }

        #endregion
    }
}
