/*
 * Holds one content page record: an id, name, content with its style sheet, a type, a date,
 * minimum and maximum version strings, and two flags.
 */
using System;

namespace ELNORO.RalnoRo.Models
{
    public class AppContentPage
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public string StyleSheet { get; set; }

        public string Type { get; set; }

        public DateTime Date { get; set; }

        public string MinVersion { get; set; }

        public string MaxVersion { get; set; }

        public bool Live { get; set; }

        public bool ShowAlways { get; set; }
    }
}
