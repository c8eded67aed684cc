using System;

namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Kenner für den Typ einer Unwetterwarnung
    /// </summary>
    /// <remarks>
    /// Im OutputJson als numerischer Int
    /// </remarks>
    [Flags]
    public enum StormWarningType
    {
        /// <summary>
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// </summary>
        dwd_thunderstorm = 1,
        /// <summary>
        /// </summary>
        dwd_wind = 2,
        /// <summary>
        /// </summary>
        dwd_tornado = 4,
        /// <summary>
        /// </summary>
        dwd_rain = 8,
        /// <summary>
        /// </summary>
        dwd_hail = 16,
        /// <summary>
        /// </summary>
        dwd_snowfall = 32,
        /// <summary>
        /// </summary>
        dwd_snowdrift = 64,
        /// <summary>
        /// </summary>
        dwd_fog = 128,
        /// <summary>
        /// </summary>
        dwd_frost = 256,
        /// <summary>
        /// </summary>
        dwd_glaze = 512,
        /// <summary>
        /// </summary>
        dwd_thaw = 1024,
        /// <summary>
        /// </summary>
        dwd_powerlinevibration = 2048,
        /// <summary>
        /// </summary>
        dwd_uv = 4096,
        /// <summary>
        /// </summary>
        dwd_heat = 8192,
        /// <summary>
        /// </summary>
        wind = 16384,
        /// <summary>
        /// </summary>
        rainfall = 32768,
        /// <summary>
        /// </summary>
        stormtracking = 65536,
        /// <summary>
        /// </summary>
        frost_2m = 131072,
        /// <summary>
        /// </summary>
        frost_ground = 262144,
        /// <summary>
        /// </summary>
        heat = 524288,
        /// <summary>
        /// </summary>
        snow = 1048576,
        /// <summary>
        /// </summary>
        flashflood = 2097152,
        /// <summary>
        /// The app's German names for the types above, with the same values.
        /// </summary>
        Unwetter = dwd_thunderstorm,
        Windboen = dwd_wind,
        Tornado = dwd_tornado,
        Starkregen = dwd_rain,
        Hagel = dwd_hail,
        Schneefall = dwd_snowfall,
        Schneeverwehung = dwd_snowdrift,
        Nebel = dwd_fog,
        Frost = dwd_frost,
        Glatteisbildung = dwd_glaze,
        Tauwetter = dwd_thaw,
        Leitungsschwingung = dwd_powerlinevibration,
        UV = dwd_uv,
        Hitze = dwd_heat,
        Gewitter = wind,
        Regen = rainfall,
        BlitzZug = stormtracking,
        Reif = frost_2m,
        Glatteis = frost_ground,
        Extremhitze = heat,
        Schneelast = snow,
        Hochwasser = flashflood
    }
}
