// Stands in for the Android platform (Mono.Android): toasts (printed), and the native views and adapters the app names, which this phone never draws.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text) => _text = text;

        /// <summary>
        /// Context and duration are ignored, and the toast lasts no time at all, unlike Android,
        /// which shows it for the given length.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        /// <summary>
        /// Prints the text to the console, where Android draws it over the screen.
        /// </summary>
        public void Show() => Console.WriteLine($"[toast] {_text}");
    }

    public enum ToastLength
    {
        Long = 1
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public Android.Graphics.Drawables.Drawable Background { get; set; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Empty body, so no tint is applied, unlike Android, which recolors the image.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }
    }

    public class SearchView : ViewGroup
    {
        public SearchView(Context context) : base(context)
        {
        }
    }

    public class ArrayAdapter<T> : Java.Lang.Object
    {
        private readonly IList<T> _objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) => _objects = objects;

        public virtual int Count => _objects.Count;

        public T GetItem(int position) => _objects[position];

        public virtual long GetItemId(int position) => position;

        /// <summary>
        /// Gives null, unlike Android's ArrayAdapter, which returns a view showing the item.
        /// </summary>
        public virtual View GetView(int position, View convertView, ViewGroup parent) => null;
    }
}
