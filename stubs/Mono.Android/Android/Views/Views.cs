// Stands in for the Android platform (Mono.Android): native views, which this phone never draws (its screen shows Forms pages), the window and the display.
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) => Context = context;

        public Context Context { get; }

        public Resources Resources => Context?.Resources;

        public Java.Lang.Object Tag { get; set; }

        /// <summary>No native view has children here.</summary>
        public View FindViewById(int id) => null;
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }
    }

    /// <summary>No layout is inflated on this phone: widget rows are RemoteViews.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => null;
    }

    public enum ViewStates
    {
        Visible = 0,
        Gone = 8
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }

    [System.Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80
    }

    public interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            var screen = new DisplayMetrics();
            outMetrics.WidthPixels = screen.WidthPixels;
            outMetrics.HeightPixels = screen.HeightPixels;
            outMetrics.Density = screen.Density;
            outMetrics.DensityDpi = screen.DensityDpi;
        }
    }
}
