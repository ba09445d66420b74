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
    }
}
