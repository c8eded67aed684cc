namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Kenner für den äußeren Wettercode
    /// </summary>
    public enum WeatherState
    {
        /// <summary>
        /// </summary>
        Unknown,
        /// <summary>
        /// </summary>
        Sunshine,
        /// <summary>
        /// </summary>
        PartlyCloudy,
        /// <summary>
        /// </summary>
        Cloudy,
        /// <summary>
        /// </summary>
        Overcast,
        /// <summary>
        /// </summary>
        Fog,
        /// <summary>
        /// </summary>
        RainDrizzle,
        /// <summary>
        /// </summary>
        Rain,
        /// <summary>
        /// </summary>
        RainHeavy,
        /// <summary>
        /// </summary>
        FreezingRain,
        /// <summary>
        /// </summary>
        SnowRain,
        /// <summary>
        /// </summary>
        SnowRainHeavy,
        /// <summary>
        /// </summary>
        Snow,
        /// <summary>
        /// </summary>
        SnowHeavy,
        /// <summary>
        /// </summary>
        Showers,
        /// <summary>
        /// </summary>
        ShowersHeavy,
        /// <summary>
        /// </summary>
        SnowRainShowers,
        /// <summary>
        /// </summary>
        SnowShowers,
        /// <summary>
        /// </summary>
        SnowShowersHeavy,
        /// <summary>
        /// </summary>
        Thunderstorm,
        /// <summary>
        /// </summary>
        SevereThunderstorm,
        /// <summary>
        /// </summary>
        Wind,

    }
}
