// Stands in for Xamarin.Essentials Connectivity: on Android the phone's connection (the phone can switch it off), elsewhere this machine, which reaches the backend.
namespace Xamarin.Essentials
{
    public static class Connectivity
    {
#if NET
        public static NetworkAccess NetworkAccess => Android.Net.ConnectivityManager.Online ? NetworkAccess.Internet : NetworkAccess.None;
#else
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
#endif
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }
}
