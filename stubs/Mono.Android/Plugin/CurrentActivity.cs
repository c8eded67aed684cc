// Stands in for Plugin.CurrentActivity: the activity the app shows, handed over by the activity as it starts.
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        Context AppContext { get; }

        void Init(Activity activity, Bundle bundle);
    }

    internal class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }

        public Context AppContext => Application.Context;

        public void Init(Activity activity, Bundle bundle) => Activity = activity;
    }
}
