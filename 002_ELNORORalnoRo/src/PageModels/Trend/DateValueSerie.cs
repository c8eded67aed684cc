/*
 * Groups a list of timestamped points under one forecast model type and a color string.
 */
using System.Collections.Generic;
using FENRATRA.Weather.Models;

namespace ELNORO.RalnoRo.PageModels.Trend
{
    public class DateValueSerie
    {
        public ModelType Model { get; set; }
        public List<DateValuePair> Values { get; set; }
        public string Color { get; set; }
    }
}
