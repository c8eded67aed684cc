/*
 * Wraps a value together with a success flag and a timestamp.
 */
using System;

namespace ELNORO.RalnoRo.Models
{
    class ServiceResult<T>
    {
        public T Value { get; set; }
        public bool Result { get; set; }
        public DateTime SetDate { get; set; }

        /// <summary>
        /// Use this method when returning from a Service, use Result true
        /// </summary>
        public ServiceResult(T t)
        {
            this.Value = t;
            this.SetDate = DateTime.Now;
            this.Result = true;
        }

        /// <summary>
        /// Lets the caller set the flag, for example false on failure, while still stamping the
        /// current local time.
        /// </summary>
        public ServiceResult(T t, bool result)
        {
            this.Value = t;
            this.SetDate = DateTime.Now;
            this.Result = result;
        }

        /// <summary>
        /// The caller also supplies the timestamp, instead of the local time from DateTime.Now that
        /// the other two constructors use.
        /// </summary>
        public ServiceResult(T t, bool result, DateTime setDate)
        {
            this.Value = t;
            this.SetDate = setDate;
            this.Result = result;
        }
    }
}
