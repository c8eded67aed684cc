// Stands in for Xamarin.Essentials Geocoding: no geocoding service is at hand, so no place is known for a position.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geocoding
    {
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) => Task.FromResult(Enumerable.Empty<Placemark>());
    }

    public class Placemark
    {
        public string Locality { get; set; }

        public string AdminArea { get; set; }

        public string CountryName { get; set; }

        public string CountryCode { get; set; }
    }
}
