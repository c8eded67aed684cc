using System.Collections.Generic;
using System.Windows.Input;
using Newtonsoft.Json;

namespace ELNORO.RalnoRo.Models.StormWarning
{
    /// <summary>
    /// The user's choice for one warning type at one place. LayoutType picks the row: 1 header,
    /// 2 DWD type, 3 premium type, 4 locked premium type.
    /// </summary>
    public class StormWarningConfig
    {
        public StormWarningType Type { get; set; }
        public bool Enabled { get; set; }
        public bool Show { get; set; }
        public string Headline { get; set; }
        public int LayoutType { get; set; }
        /// <summary>
        /// The commands are set by the page and not cached: an ICommand cannot be read back.
        /// </summary>
        [JsonIgnore]
        public ICommand Command { get; set; }
        [JsonIgnore]
        public ICommand InfoCommand { get; set; }
    }

    /// <summary>
    /// The warning settings of one place. Id is the place's GeoId. The constructor's parameter
    /// names match the properties, so the cached JSON is read back through it.
    /// </summary>
    public class LocationStormWarningConfig
    {
        public LocationStormWarningConfig(int id, double latitude, double longitude, string postalCode, string name, string adminName, string countryCode)
        {
            Id = id;
            Latitude = latitude;
            Longitude = longitude;
            PostalCode = postalCode;
            Name = name;
            AdminName = adminName;
            CountryCode = countryCode;
        }

        public int Id { get; set; }
        public bool WarningsEnabled { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string PostalCode { get; set; }
        public string Name { get; set; }
        public string AdminName { get; set; }
        public string CountryCode { get; set; }
        public List<StormWarningConfig> WarningConfig { get; set; } = new List<StormWarningConfig>();
    }
}
