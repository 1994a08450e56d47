/*
 * Copies any sequence into a new ObservableCollection, adding items in enumeration order. A null
 * source fails at the foreach.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lanvelio.Extensions
{
    public static class ObservableExtension
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            var coll = new ObservableCollection<T>();
            foreach (var item in source)
            {
                coll.Add(item);
            }

            return coll;
        }
    }
}
