using System;
using System.Collections.Generic;

namespace NORVOLOR.Mustang.Collections
{
    /// <summary>
    /// Sequence helpers.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>Runs an action on each item.</summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
