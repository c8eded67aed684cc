/*
 * Tracks a page id, its date, last-seen date and a don't-show-again flag.
 */
using System;

namespace ELNORO.RalnoRo.Models
{
    public class SeenAppPage
    {
        public Guid Id { get; set; }
        public DateTime PageDate { get; set; }
        public DateTime LastSeenDate { get; set; }
        public bool DontShowAgain { get; set; }
    }
}
