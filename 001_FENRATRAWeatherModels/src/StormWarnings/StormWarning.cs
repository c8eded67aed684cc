using System;

namespace FENRATRA.Weather.Models.StormWarnings
{
	/// <summary>
	/// Type is a Flags enum, so one warning can carry several combined types.
	/// </summary>
	public class StormWarning
	{
        public StormWarningType Type { get; set; }
        public StormWarningLevel Level { get; set; }
        public string Headline { get; set; }
        public string Description { get; set; }
        public DateTime DateTime { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public int Distance { get; set; }
        /// <summary>
        /// The place the warning is for; the app fills these from its warning config or a push.
        /// </summary>
        public string Name { get; set; }
        public string AdminName { get; set; }
        public string CountryCode { get; set; }
        public string PostalCode { get; set; }
        
    }
}
