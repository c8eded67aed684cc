/*
 * Holds a token string together with the card number it goes with and a ValidTo DateTime.
 */
using System;
using Newtonsoft.Json;
using System.ComponentModel;
using ELNORO.RalnoRo.Classes;

namespace ELNORO.RalnoRo.Models {
    public class WelvaZoToken : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime ValidTo { get; set; }
        public string Token { get; set; }
        public string CardNum { get; set; }
    }
}
