// Stands in for Xamarin.Forms.Platform.Android: the activity that shows a Forms app, and the renderer bases the app derives from (no renderer is made, as nothing is drawn).
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Sends the app Start as the activity first starts, Sleep as it stops and Resume as it restarts; back goes to the pages first.</summary>
    public class FormsAppCompatActivity : AppCompatActivity
    {
        private Application _application;
        private bool _started;

        protected void LoadApplication(Application application)
        {
            _application = application;
            Forms.LoadApplication(application);
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (!_started && _application != null)
            {
                _started = true;
                _application.SendStart();
            }
        }

        protected internal override void OnRestart()
        {
            base.OnRestart();
            _application?.SendResume();
        }

        protected internal override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }

        /// <summary>The page on top handles back first; else a modal page is popped, else the app is left.</summary>
        public override void OnBackPressed()
        {
            var modal = _application.NavigationProxy.ModalStack.LastOrDefault();
            if ((modal ?? _application.MainPage).SendBackButtonPressed())
                return;
            if (modal != null)
                _application.MainPage.Navigation.PopModalAsync();
            else
                base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : System.EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) => Element = e.NewElement;
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, SearchView>
    {
        public SearchBarRenderer(Context context) : base(context)
        {
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) => new global::Android.Graphics.Color(
            (int)(self.A * 255) << 24 | (int)(self.R * 255) << 16 | (int)(self.G * 255) << 8 | (int)(self.B * 255));
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : global::Android.App.Activity
    {
    }
}

namespace Xamarin.Forms
{
    /// <summary>Names the renderer of a Forms view.</summary>
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(System.Type handler, System.Type target) : base(handler, target)
        {
        }
    }
}
