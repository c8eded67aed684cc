/*
 * Builds the help carousel: a fixed number of HTML pages, each showing one numbered help image,
 * which the view pages through by position. The pages are built once in the constructor and held
 * in Pages. While the page is visible it listens for device orientation change messages and forces
 * the current page to lay out again. It drops that subscription when the page disappears.
 */
namespace ELNORO.RalnoRo.PageModels.More
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using AppServices;
    using Classes;
    using Interfaces;
    using Models;
    using Xamarin.Forms;
    using Device = Xamarin.Forms.Device;

    public class HelpPageModel : BasePageModel
    {
        int _carouselViewPosition;
        ObservableCollection<HtmlWebViewSource> _pages;

        /// <summary>
        /// Bound carousel index. The setter raises a change only when the value differs, so setting
        /// the same index again does nothing.
        /// </summary>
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

        public HelpPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
        {
            this.Title = this.Lang.GetString("Hilfe");
            this.LoadPages();
        }

        #region Life cycle methods

        /// <summary>
        /// The subscription is keyed by this page model, so the matching Unsubscribe in
        /// ViewIsDisappearing removes exactly this handler. The layout call goes through
        /// BeginInvokeOnMainThread so it runs on the UI thread, whichever thread sends the message.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            MessagingCenter.Subscribe<DeviceOrientationChangeMessage>(this, DeviceOrientationChangeMessage.MessageId, message => Device.BeginInvokeOnMainThread(() => this.CurrentPage.ForceLayout()));
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            MessagingCenter.Unsubscribe<DeviceOrientationChangeMessage>(this, DeviceOrientationChangeMessage.MessageId);

            base.ViewIsDisappearing(sender, e);
        }

        #endregion

        #region Private methods

        private void LoadPages()
        {
            // Android gets one more page than other platforms: 10 numbered images against 9.
            var maxItems = Device.RuntimePlatform == "Android" ? 10 : 9;

            var pages = new List<HtmlWebViewSource>();

            for (var page = 1; page <= maxItems; page++)
            {
                // Page numbers are zero-padded to two digits, so page 3 loads 03_help.jpg, or
                // Help/03_help.jpg on iOS. The relative src resolves against BaseUrl from the
                // platform IBaseUrl service. The body colour comes from the BackgroundColor
                // application resource, which must exist and hold a Color or the cast throws.
                pages.Add(new HtmlWebViewSource
                {
                    Html = "<!DOCTYPE html><html lang=\"en\"><head><meta name=\"viewport\" content=\"width=device-width, user-scalable=yes\"/><meta charset=\"utf-8\"><style>body {margin:0;padding:0;text-align:center;background-color: #" + ((Color)Application.Current.Resources["BackgroundColor"]).ToHexString() + ";}</style></head><body><img src=\"" + (Device.RuntimePlatform == "iOS" ? "Help/" : "") + string.Format("{0:00}", page) + "_help.jpg\" style=\"width:100%\"/></body></html>",
                    BaseUrl = DependencyService.Get<IBaseUrl>().Get()
                });
            }

            this.Pages = new ObservableCollection<HtmlWebViewSource>(pages);
        }

        #endregion
    }
}
