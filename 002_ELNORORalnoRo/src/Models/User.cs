/*
 * Holds a user's contact, card and name details with a list of roles, and offers a helper that
 * stores a value in a field and then raises PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;

namespace ELNORO.RalnoRo.Models {
    public class User : IUser, INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        public string ContactId { get; set; }
        public string CardNum { get; set; }
        public string Salutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public List<UserRole> Roles { get; set; }

        /// <summary>
        /// Sets the field and tells listeners, when the value changed.
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The default comparer is used, so an equal string returns early without an event,
            // while a List is compared by reference.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            // The name comes from CallerMemberName, so a call from a property setter reports that
            // property; with no subscribers nothing is invoked.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
