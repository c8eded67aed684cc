using System;

namespace ELNORO.RalnoRo.Models
{
    /// <summary>
    /// Saves a value of type T together with a DateTime
    /// </summary>
    public class CacheData<T>
    {
        /// <summary>
        /// The timestamp comes from the caller rather than being taken here, so callers decide what
        /// age means.
        /// </summary>
        public CacheData(T t, DateTime dateTime)
        {
            Value = t;
            DateTime = dateTime;
        }
        public T Value { get; set; }
        public DateTime DateTime { get; set; }
    }
}
