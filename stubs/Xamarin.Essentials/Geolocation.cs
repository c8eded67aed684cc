// Stands in for Xamarin.Essentials Geolocation: the phone's position is set by PHONE_LATITUDE and PHONE_LONGITUDE; without them the phone has no fix.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Lookups ignore the request and the cancellation token, unlike Xamarin.Essentials, which
    /// queries the device's location service.
    /// </summary>
    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Position());

        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Position());

        static Location Position()
        {
            var latitude = Environment.GetEnvironmentVariable("PHONE_LATITUDE");
            var longitude = Environment.GetEnvironmentVariable("PHONE_LONGITUDE");
            if (string.IsNullOrEmpty(latitude) || string.IsNullOrEmpty(longitude))
                return null;
            return new Location(double.Parse(latitude, CultureInfo.InvariantCulture), double.Parse(longitude, CultureInfo.InvariantCulture));
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class GeolocationRequest
    {
        /// <summary>
        /// Arguments are dropped, unlike Xamarin.Essentials, which keeps them as DesiredAccuracy
        /// and Timeout.
        /// </summary>
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
        }
    }

    public enum GeolocationAccuracy
    {
        Default,
        Medium
    }
}
