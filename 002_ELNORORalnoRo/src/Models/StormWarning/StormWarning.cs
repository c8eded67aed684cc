using System;
using System.Collections.Generic;
using FENRATRA.Weather.Models;
using F = FENRATRA.Weather.Models.StormWarnings;

// The backend's warning classes with the app's display members. Members holding nested objects
// are retyped to the app classes, so warnings read from JSON are built of these throughout.
namespace ELNORO.RalnoRo.Models.StormWarning
{
    public class StormWarnings : F.StormWarnings
    {
        public new List<StormWarning> Warnings { get; set; }
    }

    public class StormWarning : F.StormWarning
    {
        public new StormWarningType Type { get; set; }
        public StormWarningLayoutType LayoutType { get; set; }
        public string DisplayLocation => string.IsNullOrWhiteSpace(PostalCode) ? Name : $"{PostalCode} {Name}";
        public DateTime ValidFromLocal => ValidFrom.ToLocalTime();
        public DateTime ValidToLocal => ValidTo.ToLocalTime();
    }

    public class StormWarningType : F.StormWarningType
    {
        public string SourceName => Source == StormWarningSource.DWD ? "DWD" : Source == StormWarningSource.WelvaZo ? "Meteosafe" : "";
    }

    /// <summary>
    /// How a row of the storm warning list is shown: as a pushed warning, a section header or a
    /// normal warning.
    /// </summary>
    public enum StormWarningLayoutType
    {
        Layout,
        SectionHeader,
        CellType
    }
}
