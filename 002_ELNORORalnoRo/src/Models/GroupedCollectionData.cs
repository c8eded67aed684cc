/*
 * A named list whose items are copied from the sequence given to its constructor.
 */
using System.Collections.Generic;

namespace ELNORO.RalnoRo.Models
{
    public class GroupedCollectionData<T> : List<T>
    {
        public string Name { get; set; }
        public GroupedCollectionData(string name, IEnumerable<T> listItems) : base(listItems)
        {
            Name = name;
        }
    }
}
