namespace NORVOLOR.Mustang.Interlocking
{
    /// <summary>
    /// The interlock state of a detector.
    /// </summary>
    public enum EConditionState
    {
        /// <summary>The detector has not reported its safe and slide states yet.</summary>
        Unknown,

        /// <summary>The detector may be used.</summary>
        NotInterlocked,

        /// <summary>The detector is inserted while it is not safe, so it must not be used.</summary>
        Interlocked
    }
}
