/*
 * One point of a time series: a timestamp and an optional value.
 */
using System;

namespace ELNORO.RalnoRo.PageModels.Trend
{
    public class DateValuePair
    {
        public DateTime DateTime { get; set; }
        public double? Value { get; set; }
    }
}
