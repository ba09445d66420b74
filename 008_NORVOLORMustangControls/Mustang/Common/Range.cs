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
    }
}
