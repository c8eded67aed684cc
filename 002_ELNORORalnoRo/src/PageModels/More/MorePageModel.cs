/*
 * Drives the More menu: a fixed, grouped list of navigation entries built in the constructor and
 * exposed through ItemList. Tapping an entry sets SelectedItem, which clears the selection again.
 * It then either pushes the matching page model or, for recommending and rating, calls a platform
 * service. The page model also listens for a GoToLogin message, which returns to the root page and
 * opens the WelvaZo page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Bestimmer.AppServices;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using NavType = ELNORO.RalnoRo.Models.NavType;

namespace ELNORO.RalnoRo.PageModels.More
{
    public class MorePageModel : BasePageModel
    {
        NavItem _selectedItem;
        /// <summary>
        /// Built once in the constructor. Init copies it into a new ObservableCollection each time
        /// Init runs.
        /// </summary>
        readonly List<GroupedCollectionData<NavItem>> _itemList;
        ObservableCollection<GroupedCollectionData<NavItem>> _items;

        public ObservableCollection<GroupedCollectionData<NavItem>> ItemList
        {
            get => _items;
            set
            {
                if (Equals(_items, value))
                {
                    return;
                }

                _items = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A non-null assignment runs ItemSelected, which resets this to null first so the menu row
        /// is deselected and can be tapped again. The reset passes through this setter with null
        /// and goes no further.
        /// </summary>
        public NavItem SelectedItem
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

        public MorePageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
        {
            this.Title = lang.GetString("Mehr");

            // Four groups in display order: Einstellungen with two entries, Login, Kontakt, and
            // Informationen with five. Group keys are literal strings, while entry names go
            // through lang.GetString. Each entry's Type decides what ItemSelected does.
            this._itemList = new List<GroupedCollectionData<NavItem>>
            {
                new GroupedCollectionData<NavItem>("Einstellungen", new List<NavItem>
                {
                    new NavItem
                    {
                        Type = NavType.Settings,
                        Name = lang.GetString("Einstellungen"),
                        Image = "icon_einstellungen.png"
                    },
                    new NavItem
                    {
                        Type = NavType.SettingsStormWarnings,
                        Name = lang.GetString("Unwetterwarnungen"),
                        Image = "icon_unwetter_einstellung.png"
                    }
                }),
                new GroupedCollectionData<NavItem>("Login", new List<NavItem>
                {
                    new NavItem
                    {
                        Type = NavType.WelvaZo,
                        Name = lang.GetString("Kundenbereich"),
                        Image = "icon_login.png"
                    }
                }),
                new GroupedCollectionData<NavItem>("Kontakt", new List<NavItem>
                {
                    new NavItem
                    {
                        Type = NavType.Contact,
                        Name = lang.GetString("Kontakt"),
                        Image = "icon_kontakt.png"
                    }
                }),
                new GroupedCollectionData<NavItem>("Informationen", new List<NavItem>
                {
                    new NavItem
                    {
                        Type = NavType.Law,
                        Name = lang.GetString("Rechtliches"),
                        Image = "icon_rechtliches.png"
                    },
                    new NavItem
                    {
                        Type = NavType.Reccomend,
                        Name = lang.GetString("App empfehlen"),
                        Image = "icon_empfehlen.png"
                    },
                    new NavItem
                    {
                        Type = NavType.Rate,
                        Name = lang.GetString("App bewerten"),
                        Image = "icon_bewerten.png"
                    },
                    new NavItem
                    {
                        Type = NavType.More,
                        Name = lang.GetString("Weitere Apps"),
                        Image = "icon_weitere_apps.png"
                    },
                    new NavItem
                    {
                        Type = NavType.Help,
                        Name = lang.GetString("Hilfe"),
                        Image = "icon_hilfe.png"
                    },
                })
            };

            // Subscribed from the constructor, so the GoToLogin handler does not depend on the
            // view appearing.
            this.InitMessages();
        }

        public override void Init(object initData)
        {
            this.ItemList = new ObservableCollection<GroupedCollectionData<NavItem>>(this._itemList);
        }

        private void InitMessages()
        {
            // Pops to the root without animation before pushing WelvaZoPageModel, so the login
            // page opens directly on top of the root rather than on whatever page was open.
            MessagingCenter.Subscribe<App>(this, "GoToLogin", async s =>
            {
                await this.CoreMethods.PopToRoot(false);
                await this.CoreMethods.PushPageModel<WelvaZoPageModel>();
            });
        }

        /// <summary>
        /// This is async void, so the SelectedItem setter that calls it does not wait for the
        /// navigation to finish.
        /// </summary>
        private async void ItemSelected(NavItem navItem)
        {
            // Clearing first deselects the row before any navigation starts.
            this.SelectedItem = null;

            switch (navItem.Type)
            {
                case NavType.WelvaZo:
                    await this.CoreMethods.PushPageModel<WelvaZoPageModel>();
                    break;
                case NavType.Settings:
                    await this.CoreMethods.PushPageModel<SettingsPageModel>();
                    break;
                case NavType.Contact:
                    await this.CoreMethods.PushPageModel<ContactPageModel>();
                    break;
                case NavType.Law:
                    await this.CoreMethods.PushPageModel<LegalInfomationPageModel>();
                    break;
                // Recommend and Rate open no page. They pass the app id, BoilerPlate and the
                // common tint colour to platform services obtained from DependencyService.
                case NavType.Reccomend:
                    DependencyService.Get<IRecommendApp>().SendAppRecMail(this.Settings.AppId, this.BoilerPlate, Classes.Layout.CommonMainTintColor);
                    break;
                case NavType.Rate:
                    DependencyService.Get<IRateApp>().RateApp(this.Settings.AppId, this.BoilerPlate, Classes.Layout.CommonMainTintColor);
                    break;
                case NavType.More:
                    await this.CoreMethods.PushPageModel<MoreAppsPageModel>();
                    break;
                case NavType.Help:
                    await this.CoreMethods.PushPageModel<HelpPageModel>();
                    break;
                case NavType.SettingsStormWarnings:
                    await this.CoreMethods.PushPageModel<Warnings.LocationsPageModel>();
                    break;
                // A NavType with no case here throws, so any new entry added to the menu list also
                // needs a case in this switch.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
