/*
 * Registers a renderer for every Xamarin.Forms SearchBar on Android. Once the native control
 * exists, it fixes the height to 42 on Android N and later. It also tints the built-in magnifier
 * and clear icons with the app's TextPrimaryColor resource, given an alpha channel.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using ELNORO.RalnoRo.Classes;
using Color = Xamarin.Forms.Color;
using SearchBarRenderer = Xamarin.Forms.Platform.Android.SearchBarRenderer;

[assembly: ExportRenderer(typeof(SearchBar), typeof(ELNORO.RalnoRo.Droid.Controls.CustomSearchbarRenderer))]

namespace ELNORO.RalnoRo.Droid.Controls
{
    public class CustomSearchbarRenderer : SearchBarRenderer
    {
        public CustomSearchbarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);

            if (Control != null && Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
                Element.HeightRequest = 42;

            if (Control != null)
            {
                var searchbar = Control;

                // GetIdentifier returns 0 for an unknown id, and the null-conditional gives null
                // when there are no resources. Both fail the > 0 check, so the icon is left
                // untouched.
                var searchIcon = searchbar.Resources?.GetIdentifier("android:id/search_mag_icon", null, null);
                if (searchIcon > 0)
                {
                    var img = searchbar.FindViewById(searchIcon.Value) as Android.Widget.ImageView;
                    // TextPrimaryColor must exist in the application resources and be a Color, or
                    // the lookup or cast throws.
                    img?.SetColorFilter(((Color)Application.Current.Resources["TextPrimaryColor"]).AddAlphaChannel(70).ToAndroid(), PorterDuff.Mode.SrcIn);
                }

                var closeIcon = Context.Resources?.GetIdentifier("android:id/search_close_btn", null, null);
                if (closeIcon > 0)
                {
                    var img = searchbar.FindViewById(closeIcon.Value) as Android.Widget.ImageView;
                    img?.SetColorFilter(((Color)Application.Current.Resources["TextPrimaryColor"]).AddAlphaChannel(70).ToAndroid(), PorterDuff.Mode.SrcIn);
                }
            }
        }
    }
}
