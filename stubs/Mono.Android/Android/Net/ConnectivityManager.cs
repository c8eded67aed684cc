// Stands in for the Android platform (Mono.Android): the phone's network connection, on until the phone switches it off; the jobs waiting for it start when it is back.
using Android.Content;

namespace Android.Net
{
    public sealed class ConnectivityManager : Java.Lang.Object
    {
        private static bool _online = true;

        /// <summary>Whether the phone reaches the internet.</summary>
        public static bool Online
        {
            get => _online;
            set
            {
                _online = value;
                if (value)
                    Context.Jobs.Start(Context.Jobs.AllPendingJobs);
            }
        }
    }
}
