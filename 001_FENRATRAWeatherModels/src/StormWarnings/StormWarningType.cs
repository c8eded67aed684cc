namespace FENRATRA.Weather.Models.StormWarnings
{
    /// <summary>
    /// Eine Unwetterwarnung
    /// </summary>
	public class StormWarningType
    {
        /// <summary>
        /// </summary>
        public Models.StormWarningType Type { get; set; }
        /// <summary>
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// </summary>
        public string Name  { get; set; }
        /// <summary>
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// </summary>
        public bool WelvaZo { get; set; }
        /// <summary>
        /// </summary>
        public StormWarningSource Source { get; set; }
    }
}
