namespace NORVOLOR.Mustang.Interlocking
{
    /// <summary>
    /// The states of one detector, from which its interlock condition follows.
    /// </summary>
    public interface IDetectorCondition
    {
        /// <summary>
        /// Gets or sets whether the detector is safe to use, or null when that is not known.
        /// </summary>
        bool? SafeState { get; set; }

        /// <summary>
        /// Gets or sets whether the detector slide is inserted, or null when that is not known.
        /// </summary>
        bool? InsertionState { get; set; }

        /// <summary>
        /// Gets the interlock condition that follows from the states.
        /// </summary>
        InterlockCondition InterlockCondition { get; }
    }
}
