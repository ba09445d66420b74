using System;

namespace NORVOLOR.Mustang.Maths
{
    /// <summary>
    /// Comparisons of floating-point values.
    /// </summary>
    public static class CommonMaths
    {
        private const double Tolerance = 1e-10;

        /// <summary>Whether two values are equal within a relative tolerance of 1e-10 (absolute near zero).</summary>
        public static bool IsEqual(double a, double b)
        {
            return Math.Abs(a - b) <= Tolerance * Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));
        }
    }
}
