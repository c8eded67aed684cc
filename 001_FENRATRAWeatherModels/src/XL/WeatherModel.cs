using System;
using System.Collections.Generic;

namespace FENRATRA.Weather.Models.XL
{
    /// <summary>
    /// Time series of one weather model. Each list holds one entry per timestamp.
    /// </summary>
    public class WeatherModel
    {
        public WeatherModelType Type { get; set; }
        public List<DoubleValue> Temperature { get; set; }
        public List<DoubleValue> Precipitation { get; set; }
        public List<DoubleValue> PressureMsl { get; set; }
        public List<DoubleValue> WindSpeed { get; set; }
        public List<DoubleValue> Gusts { get; set; }
    }

    public class DoubleValue
    {
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// Null where the model gives no value for this timestamp.
        /// </summary>
        public Double? Value { get; set; }
    }
    public class WeatherModelType
    {
        /// <summary>
        /// ModelType is a Flags enum, so this may hold a combination.
        /// </summary>
        public Models.ModelType Type { get; set; }
        public string Name { get; set; }
        public bool WelvaZo { get; set; }
        /// <summary>
        /// The user's choice to draw this model in the trend graph.
        /// </summary>
        public bool ShowGraph { get; set; }
        /// <summary>
        /// The model is offered in the trend settings.
        /// </summary>
        public bool Show { get; set; }
    }

}
