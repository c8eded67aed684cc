/*
 * Lets the user pick the unit for wind speeds from a segmented control and shows the app version.
 * Init builds three segments and marks the one matching Settings.WindType. A tap goes through
 * WindChangeCommand, which moves the selection and writes the chosen unit back to Settings. While
 * the page is visible it listens for "DarkModeUpdate" messages and rebuilds the segments.
 * _appTheme holds the theme the segments were last built for, so ViewIsAppearing rebuilds them
 * only when the theme changed while the page was hidden.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.PageModels.Weather;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.PageModels.More
{
    public class SettingsPageModel : BasePageModel
    {

        #region Members

        /// <summary>
        /// Created on first access and then reused, so every binding gets the same command
        /// instance.
        /// </summary>
        private ICommand _windChangeCommand;

        private ObservableCollection<SegmentedItem> _segmentsSource;
        private string _appVersion;

        /// <summary>
        /// Starts at the enum's default value, so the first appearance after Init rebuilds the
        /// segments again if App.AppTheme is not that default.
        /// </summary>
        private Theme _appTheme;

        #endregion

        #region Commands

        public ICommand WindChangeCommand => _windChangeCommand
            ?? (_windChangeCommand = new Command(item =>
            {
                // Clears the current selection before setting the new one, so at most one segment
                // is marked.
                var oldVal = SegmentsSource.FirstOrDefault(s => s.IsSelected);
                if (oldVal != null)
                {
                    oldVal.IsSelected = false;
                }
                // The parameter is cast directly, so the view has to pass one of the SegmentedItem
                // objects from SegmentsSource.
                var segment = (SegmentedItem) item;
                segment.IsSelected = true;
                // Stores the unit at once, so the choice takes effect without leaving the page.
                Settings.WindType = segment.Type;
            }));

        #endregion

        #region Properties

        public ObservableCollection<SegmentedItem> SegmentsSource
        {
            get => _segmentsSource;
            set
            {
                // The collection is compared by reference, so each new collection from SetSegments
                // raises both notifications.
                if (Equals(_segmentsSource, value))
                {
                    return;
                }
                _segmentsSource = value;
                // Also notifies WindChangeCommand, so views re-read the command together with the
                // new items.
                RaisePropertyChanged(nameof(WindChangeCommand));
                RaisePropertyChanged();
            }
        }

        public string AppVersion
        {
            get => _appVersion;
            set
            {
                if (string.Equals(_appVersion, value, StringComparison.Ordinal))
                {
                    return;
                }
                _appVersion = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Constructor

        public SettingsPageModel(
            ISettings settings,
            IBoilerPlate boilerPlate,
            IRepository repository,
            IResources lang)
            : base(settings, boilerPlate, repository, lang)
        {
            Title = Lang.GetString("Einstellungen");
        }

        /// <inheritdoc />
        protected override void ViewIsAppearing(
            object sender,
            EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Rebuilds only when the theme differs from the one recorded at the last build or when
            // the page last disappeared.
            if (App.AppTheme != _appTheme)
            {
                SetSegments();
                _appTheme = App.AppTheme;
            }
            // Subscribes on every appearance; ViewIsDisappearing removes the subscription, which
            // keeps exactly one handler active while visible.
            InitMessages(true);
            // The version label is rebuilt each time from the localized prefix and
            // VersionTracking.CurrentVersion.
            AppVersion = Lang.GetString("Version") + " " + VersionTracking.CurrentVersion;
        }

        /// <inheritdoc />
        protected override void ViewIsDisappearing(
            object sender,
            EventArgs e)
        {
            InitMessages(false);
            // Records the theme at leave time, because no message arrives while hidden and the
            // next appearance compares against this value.
            _appTheme = App.AppTheme;
            base.ViewIsDisappearing(sender, e);
        }

        #endregion

        #region Instance Methods

        /// <inheritdoc />
        public override void Init(object initData)
        {
            base.Init(initData);
            SetSegments();
        }

        private void InitMessages(bool subscribe)
        {
            if (subscribe)
            {
                // Updates _appTheme before rebuilding, so the next ViewIsAppearing does not
                // rebuild a second time for the same theme.
                MessagingCenter.Subscribe<App, Theme>(this, "DarkModeUpdate",
                    (sender, data) =>
                    {
                        _appTheme = App.AppTheme;
                        SetSegments();
                    });
                return;
            }
            MessagingCenter.Unsubscribe<App, Theme>(this, "DarkModeUpdate");
        }

        private void SetSegments()
        {
            // Always a new collection, so the setter raises change notifications and the control
            // redraws with freshly localized names.
            SegmentsSource = new ObservableCollection<SegmentedItem>
            {
                new SegmentedItem
                {
                    Name = Lang.GetString("km/h"),
                    Type = WindType.Kmh,
                },
                new SegmentedItem
                {
                    Name = Lang.GetString("m/s"),
                    Type = WindType.Ms,
                },
                new SegmentedItem
                {
                    Name = Lang.GetString("Bft"),
                    Type = WindType.Bft,
                }
            };
            var oldVal = SegmentsSource.FirstOrDefault(s => s.IsSelected);
            if (oldVal != null)
            {
                oldVal.IsSelected = false;
            }

            // If the stored WindType matches none of the three types, no segment is selected.
            var newVal = SegmentsSource.FirstOrDefault(s => s.Type == Settings.WindType);
            if (newVal != null)
            {
                newVal.IsSelected = true;
            }
        }

        #endregion

    }
}
