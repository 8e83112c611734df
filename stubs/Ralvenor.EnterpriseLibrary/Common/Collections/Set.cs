// Stand-in for the maker's Ralvenor.EnterpriseLibrary (Set): a list that holds each item once.
using System.Collections.Generic;

namespace Ralvenor.EnterpriseLibrary.Common.Collections
{
    /// <summary>
    /// Keeps the order of insertion; adding an item that is already in the set does nothing.
    /// </summary>
    public class Set<T> : List<T>
    {
        public new void Add(T item)
        {
            if (!Contains(item))
            {
                base.Add(item);
            }
        }

        public new void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }
    }
}
