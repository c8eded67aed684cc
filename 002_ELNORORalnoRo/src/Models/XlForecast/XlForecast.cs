using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;
using XL = FENRATRA.Weather.Models.XL;

namespace ELNORO.RalnoRo.Models.XlForecast
{
    /// <summary>
    /// The models of the trend forecast, cached with the coordinates they were fetched for.
    /// </summary>
    public class XlForecast
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public List<WeatherModel> WeatherModels { get; set; }
        public int GeoId => FENRATRA.Weather.Models.Forecast.Forecast.GetGeoId(Latitude, Longitude);
    }

    public class WeatherModel : XL.WeatherModel
    {
    }

    public class WeatherModelType : XL.WeatherModelType
    {
        /// <summary>
        /// The model's colour in the trend graph; not cached, as it depends on the app's theme.
        /// </summary>
        [JsonIgnore]
        public Color Color => Color.FromHex(Classes.Layout.GetColorForModelType(Type));
    }
}
