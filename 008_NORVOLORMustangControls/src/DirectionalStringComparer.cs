using System;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A comparer for <see cref="string" />values.
    /// </summary>
    public class DirectionalStringComparer : DirectionalComparer<string>
    {
        /// <summary>
        /// Ordinal, so the order depends on character codes and not on culture, and upper case
        /// sorts before lower case.
        /// </summary>
        private readonly StringComparer comparer = StringComparer.Ordinal;

        protected override int OnCompare(string x, string y)
        {
            return comparer.Compare(x, y);
        }
    }
}
