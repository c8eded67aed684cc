/*
 * Carries one terms entry as four strings: name, link text, body text and channel type.
 */
using System.ComponentModel;

namespace ELNORO.RalnoRo.Models {
    public class Terms : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }
        public string LinkText { get; set; }
        public string Text { get; set; }
        public string ChannelType { get; set; }
    }
}
