namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Kenner für OWM Kartenlayer
    /// </summary>
    /// <remarks>
    /// Im OutputJson als String
    /// </remarks>
    [Newtonsoft.Json.JsonConverter(typeof(TolerantEnumConverter))]
    public enum MapType
    { 
        /// <summary>
        /// </summary>
        Undefined=00,
        /// <summary>
        /// </summary>
        SOILFC=01,
        /// <summary>
        /// </summary>
        SOILFCchange=02,
        /// <summary>
        /// </summary>
        EVPsfcwrf=03,
        /// <summary>
        /// </summary>
        SOILTMP=04,
        /// <summary>
        /// </summary>
        TMP20cm =05,
        /// <summary>
        /// </summary>
        wind2mwrf=06,
        /// <summary>
        /// </summary>
        GUST10m=07,
        /// <summary>
        /// </summary>
        SWAVRsfc=08,
        /// <summary>
        /// </summary>
        SNODsfc = 09,
        /// <summary>
        /// </summary>
        LMCDCsfc100=10,
        /// <summary>
        /// </summary>
        RADARPX250_COMP =11,
        /// <summary>
        /// </summary>
        RADARCH=12,
        /// <summary>
        /// </summary>
        RADARAT_PRO_MX = 13,
        /// <summary>
        /// </summary>
        RADARFXFCS = 14,
        /// <summary>
        /// </summary>
        RADARCH_PRO_FX = 15,
        /// <summary>
        /// </summary>
        RADARAT_PRO_FX =16,
        /// <summary>
        /// </summary>
        BLITZIMAGE = 17,
        /// <summary>
        /// </summary>
        PRECPROB1 = 18,
        /// <summary>
        /// </summary>
        SOILFC10 = 19,
        /// <summary>
        /// </summary>
        SOILFC20 = 20,
        /// <summary>
        /// </summary>
        SOILFC30 = 21,
        /// <summary>
        /// </summary>
        SOILFC40 = 22,
        /// <summary>
        /// </summary>
        SOILFC50 = 23,
        /// <summary>
        /// </summary>
        SOILFC60 = 24,
        /// <summary>
        /// </summary>
        SOILFCSL0_60 = 25,
        /// <summary>
        /// </summary>
        SOILFCLS0_60 = 26,
        /// <summary>
        /// </summary>
        ETP24h = 27,
        /// <summary>
        /// </summary>
        POTETP24h = 28,
        /// <summary>
        /// </summary>
        POTEVP24h = 29,
        /// <summary>
        /// </summary>
        TMP2m = 30,
        /// <summary>
        /// Precipitation radar, zoomable, for Germany, Austria and Switzerland.
        /// </summary>
        WetterRadar = 31,
        /// <summary>
        /// </summary>
        WetterRadarAT = 32,
        /// <summary>
        /// </summary>
        WetterRadarCH = 33,
        /// <summary>
        /// No map chosen.
        /// </summary>
        InvalidMapType = Undefined
    }
}
