using System;

namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// Limits of numbers.
    /// </summary>
    public static class DoubleExtensions
    {
        /// <summary>The value, or the minimum when the value is below it.</summary>
        public static double ClampMin(this double value, double minimum) => Math.Max(value, minimum);

        /// <summary>The value, limited to the range from minimum to maximum.</summary>
        public static T Clamp<T>(this T value, T minimum, T maximum) where T : IComparable<T>
        {
            if (value.CompareTo(minimum) < 0)
            {
                return minimum;
            }
            return value.CompareTo(maximum) > 0 ? maximum : value;
        }
    }
}
