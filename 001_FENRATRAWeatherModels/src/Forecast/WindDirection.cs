namespace FENRATRA.Weather.Models.Forecast
{
    /// <summary>
    /// Daten zur Windrichtung
    /// </summary>
    public class WindDirection
    {
        /// <summary>
        /// </summary>
        public WindDirectionType? Type { get; set; }
        /// <summary>
        /// </summary>
        public string Direction { get; set; }

        /// <summary>
        /// </summary>
        public WindDirection(WindDirectionType type, string direction)
        {
            // Type is nullable, but this only constructor always sets it. It becomes null only
            // through the setter or deserialization.
            Type = type;
            Direction = direction;
        }
    }
}
