/*
 * Adds items to an ObservableCollection one at a time, so CollectionChanged fires once per item,
 * and returns the same collection for chaining.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EcoLabelIntern
{
    public static class ObservableCollectionExtension
    {
        public static ObservableCollection<T> AddRange<T>(this ObservableCollection<T> coll, IEnumerable<T> newItems)
        {
            foreach (T item in newItems)
                coll.Add(item);
            return coll;
        }
    }
}
