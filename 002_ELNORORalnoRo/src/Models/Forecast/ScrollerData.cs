namespace ELNORO.RalnoRo.Models.Forecast
{
    /// <summary>
    /// An item of the hourly strip on the weather page. Type 0 is an hour of today, 1 an hour of a
    /// later day and 3 the separator before a new day.
    /// </summary>
    public class ScrollerData
    {
        private readonly string _text;

        public ScrollerData(int type, Data forecast, string text)
        {
            Type = type;
            Forecast = forecast;
            _text = text;
        }

        public int Type { get; }
        public Data Forecast { get; }
        /// <summary>
        /// The measured width of the item's view, written back by its binding.
        /// </summary>
        public int ElementWidth { get; set; }
        public string PrognoseDay => $"{_text} ";
        public string PrognoseDate => $"{Forecast.Time:ddd. dd MMM}";
    }
}
