/*
 * Holds one segment entry's date text, name, wind type, position and selection flag as settable
 * properties on an INotifyPropertyChanged class.
 */
using PropertyChanged;
using System.ComponentModel;
using ELNORO.RalnoRo.Models;

namespace ELNORO.RalnoRo.PageModels.Weather
{
    public class SegmentedItem : INotifyPropertyChanged
    {
        #region Public Properties

        public string Date { get; set; }
        public string Name { get; set; }
        public WindType Type { get; set; }
        public int Index { get; set; }
        public bool IsSelected { get; set; }

        #endregion

        /// <summary>
        /// No setter written here raises this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
