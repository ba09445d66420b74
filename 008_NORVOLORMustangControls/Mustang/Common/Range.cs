using System.Collections.Generic;

namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// A range between two values.
    /// </summary>
    public struct Range<T>
    {
        /// <summary>Initializes the range.</summary>
        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>Gets the lower end.</summary>
        public T Min { get; }

        /// <summary>Gets the upper end.</summary>
        public T Max { get; }

        /// <summary>The part this range shares with another; false when they do not overlap.</summary>
        public bool TryIntersection(Range<T> other, out Range<T> intersection)
        {
            var comparer = Comparer<T>.Default;
            var min = comparer.Compare(Min, other.Min) >= 0 ? Min : other.Min;
            var max = comparer.Compare(Max, other.Max) <= 0 ? Max : other.Max;
            intersection = new Range<T>(min, max);
            return comparer.Compare(min, max) <= 0;
        }
    }
}
