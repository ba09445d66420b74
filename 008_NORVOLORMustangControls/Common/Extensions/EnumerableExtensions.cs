using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NORVOLOR.Common.Extensions
{
    /// <summary>
    /// Enumerable helpers.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>Runs an action on each item with its index.</summary>
        public static void ForEachWithIndex<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            var index = 0;
            foreach (var item in source)
            {
                action(item, index++);
            }
        }

        /// <summary>The item at an index, by the list's indexer when the source is a list.</summary>
        public static object FastElementAt(this IEnumerable source, int index) =>
            source is IList list ? list[index] : source.Cast<object>().ElementAt(index);

        /// <summary>The item at an index, as T.</summary>
        public static T FastElementAt<T>(this IEnumerable source, int index) => (T)source.FastElementAt(index);

        /// <summary>The number of items, by the collection's count when it has one.</summary>
        public static int FastCount(this IEnumerable source) =>
            source is ICollection collection ? collection.Count : source.Cast<object>().Count();

        /// <summary>The index of the first item equal to a value, or -1.</summary>
        public static int IndexOf(this IEnumerable source, object value)
        {
            if (source is IList list)
            {
                return list.IndexOf(value);
            }
            var index = 0;
            foreach (var item in source)
            {
                if (Equals(item, value))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}
