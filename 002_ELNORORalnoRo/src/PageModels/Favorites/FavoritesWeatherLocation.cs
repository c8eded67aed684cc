/*
 * A weather location that also carries a FavoritesWeatherLocationType and raises a property change
 * only when that type actually changes.
 */
using ELNORO.RalnoRo.Models;

namespace ELNORO.RalnoRo.PageModels.Favorites
{
    public class FavoritesWeatherLocation : WeatherLocation
    {
        private FavoritesWeatherLocationType _type;

        public FavoritesWeatherLocationType Type
        {
            get
            {
                return this._type;
            }
            set
            {
                if (this._type == value)
                    return;
                this._type = value;
                this.OnPropertyChanged(nameof (Type));
            }
        }
    }
}
