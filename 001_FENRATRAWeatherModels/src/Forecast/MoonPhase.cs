using System;

namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Mondphase
    /// </summary>	
	public class MoonPhase
    {
        /// <summary>
        /// </summary>	
        public DateTime Date { get; set; }
        /// <summary>
        /// </summary>	
        public MoonPhaseType Type { get; set; }
        /// <summary>
        /// </summary>	
        public string Name { get; set; }

        /// <summary>
        /// Konstruktor mit Initialisierung
        /// </summary>
        /// <param name="date"></param>
        /// <param name="type"></param>
        /// <param name="name"></param>
        public MoonPhase(DateTime date, MoonPhaseType type, string name)
        {
            // There is no parameterless constructor. A deserializer must pass the date, type and
            // name through this one.
            Date = date;
            Type = type;
            Name = name;
        }
    }
}
