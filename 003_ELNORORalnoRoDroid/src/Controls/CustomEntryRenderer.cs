/*
 * Replaces the Android renderer of every Xamarin.Forms Entry in the app through the assembly-level
 * export. Each native text field gets a rectangular outline drawn in the application's MidBlue
 * color.
 */
using Android.Content;
using Android.Graphics.Drawables.Shapes;
using Android.Graphics.Drawables;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Runtime;

[assembly: ExportRenderer(typeof(Entry), typeof(ELNORO.RalnoRo.Droid.Controls.CustomEntryRenderer))]

namespace ELNORO.RalnoRo.Droid.Controls
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // The styling runs only when the renderer first receives an element, not when it is
            // moved to another one. The MidBlue lookup throws if that key is missing from the
            // application resources.
            if (e.OldElement == null)
            {
                var nativeEditText = Control;
                var shape = new ShapeDrawable(new RectShape());
                shape.Paint.Color = ((Xamarin.Forms.Color)Application.Current.Resources["MidBlue"]).ToAndroid();
                shape.Paint.SetStyle(Paint.Style.Stroke);
                // The new background replaces the native EditText's own background drawable.
                nativeEditText.Background = shape;
            }
        }
    }
}
