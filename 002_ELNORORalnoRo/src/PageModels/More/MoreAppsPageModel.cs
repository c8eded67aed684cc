/*
 * Lists other apps from the repository and opens the store entry of the app tapped. Init fills
 * AppList from the list the repository already holds. Each time the view appears, it subscribes to
 * AppsUpdate and requests an unforced update. When that message arrives, the busy flags are
 * cleared and the list and its images are reloaded. Pull-to-refresh uses the same update path but
 * forces the update.
 */
namespace ELNORO.RalnoRo.PageModels.More
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using AppServices;
    using Classes;
    using Interfaces;
    using Models;
    using Xamarin.Forms;
    using Device = Xamarin.Forms.Device;

    public class MoreAppsPageModel : BasePageModel
    {
        App _selectedItem;
        ObservableCollection<App> _appList;
        ICommand _refreshCommand;

        #region Properties

        public ObservableCollection<App> AppList
        {
            get => _appList;
            set
            {
                if (Equals(_appList, value))
                {
                    return;
                }

                _appList = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Setting a non-null app runs ItemSelected, which sets this back to null. That second pass
        /// through the setter raises a change for null and stops there, so the list shows no
        /// lasting selection and the same app can be tapped again.
        /// </summary>
        public App SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value))
                {
                    return;
                }

                _selectedItem = value;
                RaisePropertyChanged();
                if (value != null)
                {
                    this.ItemSelected(value);
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Requests a forced update with isDataRefreshing false, unlike the unforced call made on
        /// appearing.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new Command(() => { this.UpdateData(true, false); }));

        #endregion

        public MoreAppsPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
        {
            this.Title = lang.GetString("Weitere Apps");
        }

        #region Life cycle methods

        public override void Init(object initData)
        {
            this.SetData();
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            this.InitMessages(true);

            this.UpdateData(false, true);
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            this.InitMessages(false);

            base.ViewIsDisappearing(sender, e);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A null result from the repository leaves an empty collection, so bindings never see a
        /// null AppList. Otherwise the result's Value is wrapped, and image loading starts without
        /// being awaited.
        /// </summary>
        private void SetData()
        {
            var appList = this.Repository.GetAppList();

            if (appList != null)
            {
                this.AppList = new ObservableCollection<App>(appList.Value);
                this.GetImages();
            }
            else
            {
                this.AppList = new ObservableCollection<App>();
            }
        }

        /// <summary>
        /// IsBusy drops any request made while another is still running; the AppsUpdate handler
        /// clears it. ViewIsAppearing subscribes before calling this so the handler is registered
        /// when the repository posts AppsUpdate.
        /// </summary>
        private void UpdateData(bool forceUpdate, bool isDataRefreshing)
        {
            if (this.IsBusy)
            {
                return;
            }

            this.IsBusy = true;
            this.IsDataRefreshing = isDataRefreshing;

            this.Repository.UpdateAppList(forceUpdate);
        }

        /// <summary>
        /// Fetches images one after another for apps with a non-empty ImageUrl and stores each in
        /// that app's Image. An app whose fetch returns null keeps its current image. Because this
        /// is async void, control returns to SetData at the first await.
        /// </summary>
        private async void GetImages()
        {
            if (this.AppList != null)
            {
                foreach (var appItem in this.AppList.Where(i => !string.IsNullOrEmpty(i.ImageUrl)))
                {
                    var image = await this.Repository.GetImage(appItem.ImageId, appItem.ImageUrl, default(DateTime));

                    if (image != null)
                    {
                        appItem.Image = image.Value;
                    }
                }
            }
        }

        private void InitMessages(bool subscribe)
        {
            if (subscribe)
            {
                if (this.MessagesSubscribed)
                {
                    return;
                }

                // Clears all three busy flags before SetData so the refresh indicators stop and a
                // new update can start.
                MessagingCenter.Subscribe<Repository, bool>(this, "AppsUpdate", (sender, status) =>
                {
                    this.IsBusy = false;
                    this.IsDataRefreshing = false;
                    this.IsRefreshing = false;
                    this.SetData();
                });

                this.MessagesSubscribed = true;
            }
            else
            {
                MessagingCenter.Unsubscribe<Repository, bool>(this, "AppsUpdate");
                this.MessagesSubscribed = false;
            }
        }

        private void ItemSelected(App appItem)
        {
            this.SelectedItem = null;
            // iOS opens the AppStoreId; every other platform opens the PlayStoreId.
            DependencyService.Get<IOpenStore>().OpenStoreLink(Device.RuntimePlatform == "iOS" ? appItem.AppStoreId : appItem.PlayStoreId);
        }

        #endregion
    }
}
