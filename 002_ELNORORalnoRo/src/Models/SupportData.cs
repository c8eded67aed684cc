/*
 * Support request payload that groups operating system, app and device name/version pairs, the
 * carrier name, the user's contact details and the request text into one object.
 */
using System;
using System.Xml.Serialization;

namespace ELNORO.RalnoRo.Models
{
    public class SupportData
    {
        public OS OS { get; set; }
        public SupportApp App { get; set; }
        public Device Device { get; set; }
        public string CarrierName { get; set; }
        public SupportUser User { get; set; }
        public string Request { get; set; }
    }

    /// <summary>
    /// OS, SupportApp and Device share the same Name and Version shape but stay separate types.
    /// </summary>
    public class OS
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    public class SupportApp
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    public class Device
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    public class SupportUser
    {
        public string Name { get; set; }
        public string EMail { get; set; }
        public string Phone { get; set; }
        public string CardNum { get; set; }
    }
}
