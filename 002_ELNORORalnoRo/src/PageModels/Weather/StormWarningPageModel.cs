/*
 * Shows storm warnings in one flat list that mixes section headers and warning cells, told apart
 * by LayoutType. A warning passed to Init goes under a "Push" header and is never removed by
 * SetData. SetData rebuilds the "Warnungen" section from the repository's cached warnings and
 * keeps only those still valid. Refreshes go through UpdateData, which asks the repository for an
 * update and waits for the "StormWarningsUpdate" message. IsBusy prevents overlapping updates, and
 * either that message or the page appearing again clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models.StormWarning;
using ELNORO.RalnoRo.PageModels.More.Warnings;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.PageModels.Weather
{
    public class StormWarningPageModel : BasePageModel
    {
        private ObservableCollection<StormWarning> _warningCollection;
        private bool _noWarnings;

        #region Properties

        public ObservableCollection<StormWarning> WarningList
        {
            get => _warningCollection;
            set
            {
                if (Equals(_warningCollection, value))
                {
                    return;
                }

                _warningCollection = value;
                RaisePropertyChanged(nameof(WarningList));
            }
        }

        public bool NoWarnings
        {
            get => _noWarnings;
            set
            {
                if (_noWarnings == value)
                {
                    return;
                }

                _noWarnings = value;
                RaisePropertyChanged(nameof(NoWarnings));
            }
        }

        public ICommand LevelInfoTappedCommand => _levelInfoTappedCommand ?? (_levelInfoTappedCommand = new Command(async () =>
        {
            await CoreMethods.PushPageModel<WarningLevelPageModel>(true);
        }));

        private ICommand _levelInfoTappedCommand;

        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new Command(async () =>
        {
            await CoreMethods.PopPageModel(null, false, true);
        }));

        private ICommand _closeCommand;

        /// <summary>
        /// Pull-to-refresh forces an update. The RefreshData message instead requests a non-forced
        /// one with IsDataRefreshing set.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand =
                                              new Command(() => { UpdateData(true, false); }));

        private ICommand _refreshCommand;
        #endregion
        
        #region Fields, Ctor / Methods / Overrides

        /// <summary>
        /// The working list kept across updates. WarningList always receives a fresh copy of it, so
        /// the view sees a new collection after each rebuild.
        /// </summary>
        private List<StormWarning> _warningList;

        public StormWarningPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) :
            base(settings, boilerPlate, repository, lang)
        {
            Title = lang.GetString("Unwetterwarnungen");
            NoWarnings = false;
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData is StormWarning warning)
            {
                if (_warningList == null)
                {
                    _warningList = new List<StormWarning>();
                }

                // The pushed warning gets the Layout type, which the removal in SetData never
                // matches, so it survives every rebuild. Each such Init call adds another Push
                // header and warning.
                warning.LayoutType = StormWarningLayoutType.Layout;
                _warningList.Add(new StormWarning
                {Headline = Lang.GetString("Push"), LayoutType = StormWarningLayoutType.SectionHeader});
                _warningList.Add(warning);
            }

            // Shows whatever the repository already holds. No update is requested here.
            SetData();
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            InitMessages(true);
            // The message of an update that was still running when the page disappeared may have
            // gone unheard: the cached result is shown now, so later refreshes are not dropped.
            if (IsBusy)
            {
                IsBusy = IsRefreshing = IsDataRefreshing = false;
                SetData();
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            InitMessages(false);
            base.ViewIsDisappearing(sender, e);
        }
        #endregion
        
        #region Private Helpers
        private void UpdateData(bool forceUpdate, bool isDataRefreshing)
        {
            // Only one update runs at a time; refresh requests that arrive while busy are dropped.
            // IsBusy is reset by the "StormWarningsUpdate" message, or when the page appears again.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            IsDataRefreshing = isDataRefreshing;

            Device.BeginInvokeOnMainThread(() =>
            {
                ((Command)LevelInfoTappedCommand).ChangeCanExecute();
                ((Command)CloseCommand).ChangeCanExecute();
                ((Command)RefreshCommand).ChangeCanExecute();
            });
            // Nothing is returned here; completion is signalled only by the StormWarningsUpdate
            // message.
            Repository.UpdateStormWarnings(forceUpdate);
        }

        private void InitMessages(bool subscribe)
        {
            if (subscribe)
            {
                MessagingCenter.Subscribe<Repository, bool>(this, "StormWarningsUpdate",
                    (sender, status) =>
                    {
                        // The status value is ignored. Any update message ends the busy state and
                        // reloads from the repository cache.
                        IsBusy = false;
                        IsRefreshing = false;
                        IsDataRefreshing = false;

                        ((Command)LevelInfoTappedCommand).ChangeCanExecute();
                        ((Command)CloseCommand).ChangeCanExecute();

                        SetData();
                    });

                // RefreshData is sent with App as sender and starts a non-forced update, dropped
                // like any other while busy.
                MessagingCenter.Subscribe<App>(this, "RefreshData",
                    (sender) => { UpdateData(false, true); });
            }
            else
            {
                MessagingCenter.Unsubscribe<Repository, bool>(this, "StormWarningsUpdate");
                MessagingCenter.Unsubscribe<App>(this, "RefreshData");
            }
        }

        private void SetData()
        {
            try
            {
                // When the repository returns null, warningLists stays null and no new Warnungen
                // section is added.
                var warningLists = Repository.GetStormWarnings()?.Value;
                // The push section stays; the "Warnungen" section is built anew on each update.
                _warningList?.RemoveAll(w => w.LayoutType == StormWarningLayoutType.CellType || w.LayoutType == StormWarningLayoutType.SectionHeader && w.Headline == Lang.GetString("Warnungen"));
                if (warningLists != null && warningLists.Any())
                {
                    if (_warningList == null)
                    {
                        _warningList = new List<StormWarning>();
                    }

                    _warningList.Add(new StormWarning
                    {Headline = Lang.GetString("Warnungen"), LayoutType = StormWarningLayoutType.SectionHeader});
                    foreach (var warnings in warningLists)
                    {
                        foreach (var warning in warnings.Warnings)
                        {
                            // A warning whose ValidTo, converted to local time, has already passed
                            // is skipped. For example, one valid until 14:00 is dropped at 14:01.
                            // If none remain, the Warnungen header stays with no cells under it.
                            if (warning.ValidTo.ToLocalTime() >= DateTime.Now)
                            {
                                warning.LayoutType = StormWarningLayoutType.CellType;
                                _warningList.Add(warning);
                            }
                        }
                    }
                }

                WarningList = _warningList != null
                    ? new ObservableCollection<StormWarning>(_warningList)
                    : new ObservableCollection<StormWarning>();
            }
            catch
            {
                // Any exception while reading or building leaves an empty list on screen, while
                // _warningList keeps whatever it held.
                WarningList = new ObservableCollection<StormWarning>();
            }
        }
        #endregion
    }
}
