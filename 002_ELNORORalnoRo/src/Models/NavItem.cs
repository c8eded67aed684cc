/*
 * Describes one navigation entry as a name, an image string and a NavType value.
 */
using System;
using System.ComponentModel;

namespace ELNORO.RalnoRo.Models {
    public class NavItem : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }
        public string Image { get; set; }
        public NavType Type { get; set; }
    }
}
