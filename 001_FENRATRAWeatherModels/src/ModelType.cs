using System;

namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Kenner für verschiedene Wettermodelle
    /// </summary>
    /// <remarks>
    /// Ist als Flags-Enum auch als  Sammelmodell verwendbar 
    /// </remarks>
    [Flags]
    [Newtonsoft.Json.JsonConverter(typeof(TolerantEnumConverter))]
    public enum ModelType
    {
        /// <summary>
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// </summary>
        AUSTRALIA = 1,
        /// <summary>
        /// </summary>
        CANADA = 2,
        /// <summary>
        /// </summary>
        GFS = 4,
        /// <summary>
        /// </summary>
        MOS = 8,
        /// <summary>
        /// </summary>
        MOSDWD = 16,
        /// <summary>
        /// </summary>
        MOSJK = 32,
        /// <summary>
        /// </summary>
        UKMO = 128,
        /// <summary>
        /// </summary>
        ICONWORLD = 8388608,
        /// <summary>
        /// </summary>
        ECMWF = 512,
        /// <summary>
        /// </summary>
        ICON00625 = 1024,
        /// <summary>
        /// </summary>
        EURO4 = 2048,
        /// <summary>
        /// </summary>
        COSMOD2 = 4096,
        /// <summary>
        /// </summary>
        WRFALPS = 8192,
        /// <summary>
        /// </summary>
        SWISS4X4 = 16384,
        /// <summary>
        /// </summary>
        DUTCH = 32768,
        /// <summary>
        /// The app's names for the models above, with the same values.
        /// </summary>
        AUS1 = AUSTRALIA,
        Can1 = CANADA,
        Us1 = GFS,
        Eum1 = MOS,
        Mosdwd = MOSDWD,
        Chsmos = MOSJK,
        Gbe1 = UKMO,
        Dus1 = ICONWORLD,
        Ewe1 = ECMWF,
        DusE = ICON00625,
        DusHD = EURO4,
        Chs2 = WRFALPS,
        Chs3 = SWISS4X4,

    }
}
