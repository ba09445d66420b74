using System;
using System.Collections.Generic;

namespace NORVOLOR.Mustang.Maths
{
    /// <summary>
    /// Filling and splitting arrays and sequences.
    /// </summary>
    public static class ArrayMethods
    {
        /// <summary>Sets count elements of an array, from a start index on, to a value.</summary>
        public static void UnsafeSet(double value, double[] array, int startIndex, int count)
        {
            for (int i = startIndex; i < startIndex + count; i++)
            {
                array[i] = value;
            }
        }

        /// <summary>
        /// Splits a sequence into consecutive buckets of a size. When the length is not a multiple
        /// of the size, the short bucket is the last one if the buckets start at the sequence's
        /// start, else the first one.
        /// </summary>
        public static IEnumerable<IList<T>> Bucket<T>(this IEnumerable<T> source, int size, bool fromStart)
        {
            if (size <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(size));
            }

            var items = new List<T>(source);
            int first = fromStart || items.Count % size == 0 ? size : items.Count % size;
            for (int start = 0; start < items.Count;)
            {
                int length = Math.Min(start == 0 ? first : size, items.Count - start);
                yield return items.GetRange(start, length);
                start += length;
            }
        }
    }
}
