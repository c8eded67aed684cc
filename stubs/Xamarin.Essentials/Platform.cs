// Stands in for Xamarin.Essentials Platform of its Android build: what the app hands over as it starts; the features here ask this machine, so they need nothing of it.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Application application)
        {
        }

        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}
