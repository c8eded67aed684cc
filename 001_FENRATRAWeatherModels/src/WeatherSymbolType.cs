namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Kenner für Wettersymbole
    /// </summary>
    public enum WeatherSymbolType
    {
        /// <summary>
        /// </summary>
        SunshineDay,
        /// <summary>
        /// </summary>
        SunshineNight,
        /// <summary>
        /// </summary>
        PartlyCloudyDay,
        /// <summary>
        /// </summary>
        PartlyCloudyNight,
        /// <summary>
        /// </summary>
        CloudyDay,
        /// <summary>
        /// </summary>
        CloudyNight,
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
        ShowersDay,
        /// <summary>
        /// </summary>
        ShowersNight,
        /// <summary>
        /// </summary>
        ShowersHeavyDay,
        /// <summary>
        /// </summary>
        ShowersHeavyNight,
        /// <summary>
        /// </summary>
        SnowRainShowersDay,
        /// <summary>
        /// </summary>
        SnowRainShowersNight,
        /// <summary>
        /// </summary>
        SnowShowersDay,
        /// <summary>
        /// </summary>
        SnowShowersNight,
        /// <summary>
        /// </summary>
        SnowShowersHeavyDay,
        /// <summary>
        /// </summary>
        SnowShowersHeavyNight,
        /// <summary>
        /// </summary>
        Thunderstorm,
        /// <summary>
        /// </summary>
        SevereThunderstorm,
        /// <summary>
        /// </summary>
        Wind,
        /// <summary>
        /// </summary>
        Undefined=99
    }
}
