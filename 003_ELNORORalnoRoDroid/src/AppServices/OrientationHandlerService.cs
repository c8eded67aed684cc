/*
 * Locks the current activity to landscape or portrait, or releases the lock by setting the
 * orientation to unspecified.
 */
using Android.App;
using Android.Content.PM;
using Plugin.CurrentActivity;
using ELNORO.RalnoRo.Classes;

namespace ELNORO.RalnoRo.Droid.AppServices
{
    public class OrientationHandlerService : IOrientationHandler
    {
        public void ForceLandscape()
        {
            // Only the activity current at call time is affected; another activity keeps its own
            // setting.
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Landscape;
        }

        public void ForcePortrait()
        {
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Portrait;
        }

        public void Release()
        {
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Unspecified;
        }
    }
}
