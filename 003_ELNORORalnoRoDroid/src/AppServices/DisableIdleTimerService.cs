/*
 * Keeps the current activity's screen from turning off when disable is true, by adding or clearing
 * the keep-screen-on window flag.
 */
using Android.Views;
using ELNORO.RalnoRo.AppServices;
using Plugin.CurrentActivity;

namespace ELNORO.RalnoRo.Droid.AppServices
{
    public class DisableIdleTimerService : IDisableIdleTimer
    {
        public void DisableIdleTimer(bool disable)
        {
            if (disable)
            {
                // Enable constant foreground for the app at all times
                CrossCurrentActivity.Current.Activity.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            }
            else
            {
                // Passing false lets the screen time out normally again, but only on the current
                // activity's window.
                CrossCurrentActivity.Current.Activity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
            }
        }
    }
}
