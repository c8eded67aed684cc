/*
 * Builds the location-picker rows for one home-screen widget as a RemoteViews factory.
 * PopulateListItem runs at construction and again on every data-set change. It sets up
 * Xamarin.Forms and the service container, reads the cached favorites, then appends a search entry
 * and, once the widget has shown a forecast, a cancel entry. GetViewAt turns each entry into a row
 * and attaches a fill-in intent with the location and two flags. The list's pending intent
 * template supplies the rest of that intent when a row is tapped.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.L10n;
using ELNORO.RalnoRo.Models;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Droid.Widget.Providers
{
    public class FavoritesListItem
    {
        public WeatherLocation Favorite;
    }

    public class ListProvider : Java.Lang.Object, RemoteViewsService.IRemoteViewsFactory
    {
        private readonly Context _context;
        private readonly int _appWidgetId;
        private List<FavoritesListItem> _listItemList = new List<FavoritesListItem>();

        public ListProvider(Context context, int appWidgetId)
        {
            _context = context;
            _appWidgetId = appWidgetId;
            PopulateListItem();
        }

        private void PopulateListItem()
        {
            // Forms and the service registrations are set up here, before the cache and resources
            // are resolved. This happens again on every refresh because OnDataSetChanged calls
            // back into this method.
            Forms.Init(_context, null);

            FreshMvvm.FreshIOC.Container.Register<IWelvaZoService>(new Classes.WelvaZoService());
            FreshMvvm.FreshIOC.Container.Register<ICache, Classes.Cache>();
            FreshMvvm.FreshIOC.Container.Register<ILogin, Classes.Login>();
            FreshMvvm.FreshIOC.Container.Register<ISettings, Classes.Settings>();
            FreshMvvm.FreshIOC.Container.Register<IResources, L10n.Resources>();
            FreshMvvm.FreshIOC.Container.Register<IRepository, Classes.Repository>();
            FreshMvvm.FreshIOC.Container.Register<IBoilerPlate, Classes.BoilerPlate>();

            var cache = FreshMvvm.FreshIOC.Container.Resolve<ICache>();
            var resources = FreshMvvm.FreshIOC.Container.Resolve<IResources>();
            var favorites = cache.GetFavorites()?.Value;
            // The two added entries are told apart by LocationId: -1 marks the search entry and -2
            // the cancel entry. Both carry latitude 0, which GetViewAt uses to draw them as
            // title-only rows.
            var searchLocation = new WeatherLocation
            {
                AdminName = "",
                CountryCode = "",
                Latitude = 0,
                Longitude = 0,
                LocationId = -1,
                PostalCode = "",
                Name = resources.GetString("Standort suchen")
            };

            var cancelLocation = new WeatherLocation
            {
                AdminName = "",
                CountryCode = "",
                Latitude = 0,
                Longitude = 0,
                LocationId = -2,
                PostalCode = "",
                Name = resources.GetString("Abbrechen")
            };

            // With no cached favorites the picker still offers the search entry, plus cancel when
            // data exists.
            if (favorites == null)
                favorites = new List<WeatherLocation>();

            // The search entry follows the cached favorites, and the cancel entry, when added,
            // comes after it.
            favorites.Add(searchLocation);

            // The overview widget sets this flag after a successful draw, so a widget that has
            // never shown a forecast gets no cancel entry.
            if(MainApplication.Preferences.GetBoolean("widget_" + _appWidgetId + "_haveData", false))
                favorites.Add(cancelLocation);

            // A new list is built on each call, so repeated refreshes do not duplicate rows.
            _listItemList = new List<FavoritesListItem>();
            foreach (var fav in favorites)
                _listItemList.Add(new FavoritesListItem { Favorite = fav });
        }

        public int Count => _listItemList.Count;

        /// <summary>
        /// The position doubles as the id, and HasStableIds reports these ids as stable.
        /// </summary>
        public long GetItemId(int position)
        {
            return position;
        }

        public RemoteViews GetViewAt(int position)
        {
            RemoteViews itemView = new RemoteViews(_context.PackageName, Resource.Layout.widget_change_location_list);
            FavoritesListItem listItem = _listItemList[position];

            // Latitude 0 selects the title-only look with the alert icon hidden; any favorite with
            // exactly latitude 0 takes this branch too.
            if (listItem.Favorite.Latitude == 0)
            {
                itemView.SetTextViewText(Resource.Id.lblFavoriteTitle, listItem.Favorite.Name ?? "");
                itemView.SetViewVisibility(Resource.Id.imgWidgetAlert, ViewStates.Gone);
            }
            else
            {
                itemView.SetTextViewText(Resource.Id.lblFavoriteTitle, listItem.Favorite.ZipName ?? "");
                itemView.SetViewVisibility(Resource.Id.imgWidgetAlert, ViewStates.Visible);

                // Empty region text hides the subtitle; otherwise its line breaks are removed so
                // it shows as a single line.
                if (string.IsNullOrEmpty(listItem.Favorite.AdminNameCountryCode))
                    itemView.SetViewVisibility(Resource.Id.lblFavoriteSubtitle, ViewStates.Gone);
                else
                {
                    itemView.SetTextViewText(Resource.Id.lblFavoriteSubtitle, listItem.Favorite.AdminNameCountryCode.Replace("\n","") ?? "");
                    itemView.SetViewVisibility(Resource.Id.lblFavoriteSubtitle, ViewStates.Visible);
                }
            }

            // The fill-in intent carries only extras, which Android merges into the list's pending
            // intent template on a tap. The newLocation and cancel extras flag the two added
            // entries by their ids -1 and -2.
            Intent intent = new Intent();
            intent.PutExtra("locationLat", listItem.Favorite.Latitude);
            intent.PutExtra("locationLon", listItem.Favorite.Longitude);
            intent.PutExtra("locationName", listItem.Favorite.Name);
            intent.PutExtra("locationAdminName", listItem.Favorite.AdminName);
            intent.PutExtra("locationCountryCode", listItem.Favorite.CountryCode);
            intent.PutExtra("newLocation", listItem.Favorite.LocationId == -1);
            intent.PutExtra("cancel", listItem.Favorite.LocationId == -2);
            intent.PutExtra("widgetId", _appWidgetId);
            itemView.SetOnClickFillInIntent(Resource.Id.clLocationContainer, intent);

            return itemView;
        }

        /// <summary>
        /// Returning null lets the host show its default loading view.
        /// </summary>
        public RemoteViews LoadingView => null;

        public int ViewTypeCount => 1;

        public bool HasStableIds => true;

        public void OnCreate()
        {

        }

        public void OnDataSetChanged()
        {
            PopulateListItem();
        }

        public void OnDestroy()
        {

        }
    }
}
