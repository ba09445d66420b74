namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A comparer for <see cref="long" />values.
    /// </summary>
    public class DirectionalLongComparer : DirectionalComparer<long>
    {
        protected override int OnCompare(long x, long y)
        {
            // Values are compared numerically, and the base class applies the sort direction.
            return x.CompareTo(y);
        }
    }
}
