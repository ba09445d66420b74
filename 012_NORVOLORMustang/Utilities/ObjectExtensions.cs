using System.Collections.Generic;

namespace NORVOLOR.Mustang.Utilities
{
    /// <summary>
    /// Extensions of any object.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>The item as a sequence of one.</summary>
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            yield return item;
        }
    }
}
