/*
 * An observable collection that carries a group name and reports changes to that name.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ELNORO.RalnoRo.Models
{
    public class GroupedListData<T> : ObservableCollection<T>
    {
        string _groupName;
        public string GroupName
        {
            get => _groupName;
            set
            {
                // The comparison is ordinal, so a name that differs only in case still raises the
                // event, while an equal name, or null set over null, returns early.
                if (string.Equals(_groupName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _groupName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(GroupName)));
            }
        }
    }
}
