/*
 * Feeds a list view with weather locations and reuses rows through a holder stored in each row's
 * Tag. The constructor records each location's index from the given list in a dictionary. That
 * dictionary supplies both the item count and the item ids, while row content comes from the base
 * adapter's GetItem.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using ELNORO.RalnoRo.Models;
using Java.Lang;
using System.Collections.Generic;

namespace ELNORO.RalnoRo.Droid.Widget.Adapters
{
    internal class WidgetStandorteListAdapter : ArrayAdapter<WeatherLocation>
    {
        /// <summary>
        /// Maps each location to its index in the constructor's list. Locations that are equal
        /// under the dictionary's comparison share one key and keep the last index, so Count can
        /// fall below the list length.
        /// </summary>
        readonly Dictionary<WeatherLocation, int?> _items = new Dictionary<WeatherLocation, int?>();
        private readonly Activity _context;

        private const int InvalidId = -1;

        /// <summary>
        /// Derives from Java.Lang.Object so an instance can be stored in a view's Tag.
        /// </summary>
        class ViewHolder : Object
        {
            public TextView Name;
        }

        public override int Count => _items.Count;

        public WidgetStandorteListAdapter(Activity context, int textViewResourceId, Android.Runtime.JavaList<WeatherLocation> objects) : base(context, textViewResourceId, objects)
        {
            _context = context;
            for (int i = 0; i < objects.Count; i++)
                _items[objects[i]] = i;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            WeatherLocation item = GetItem(position);

            ViewHolder vh;
            if (convertView == null)
            {
                // The 'as' cast yields null when the inflated root is not a RelativeLayout, and
                // the method then returns null instead of a row.
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.widget_change_location_list, parent, false) as RelativeLayout;

                if (convertView != null)
                {
                    vh = new ViewHolder
                    {
                        Name = (TextView)convertView.FindViewById(Resource.Id.lblFavoriteTitle)
                    };
                    convertView.Tag = vh;
                }
                else
                    return null;
            }
            else
                vh = (ViewHolder)convertView.Tag;

            // The row shows the location's ZipName and AdminNameCountryCode on two lines.
            vh.Name.Text = item.ZipName + "\n" + item.AdminNameCountryCode;

            return convertView;
        }

        public override long GetItemId(int position)
        {
            // Positions outside 0..Count-1 return -1 instead of throwing; for example, position 5
            // with 5 entries gives -1.
            if (position < 0 || position >= _items.Count)
                return InvalidId;

            WeatherLocation item = GetItem(position);
            int? id = _items[item];
            return id ?? InvalidId;
        }

        public WeatherLocation GetItemAtPosition(int position)
        {
            return GetItem(position);
        }
    }
}
