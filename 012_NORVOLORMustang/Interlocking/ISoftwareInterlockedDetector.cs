namespace NORVOLOR.Mustang.Interlocking
{
    /// <summary>
    /// A detector whose use is guarded by a software interlock.
    /// </summary>
    public interface ISoftwareInterlockedDetector
    {
        /// <summary>
        /// Gets whether the detector is safe to use, or null when that is not known.
        /// </summary>
        bool? GetSafeState { get; }

        /// <summary>
        /// Gets whether the detector slide is inserted, or null when that is not known.
        /// </summary>
        bool? GetInterlockedSlideState { get; }
    }
}
