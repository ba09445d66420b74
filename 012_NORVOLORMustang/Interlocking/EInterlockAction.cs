namespace NORVOLOR.Mustang.Interlocking
{
    /// <summary>
    /// The actions a software interlock runs when the interlock state changes.
    /// </summary>
    public enum EInterlockAction
    {
        /// <summary>Runs on every change of state.</summary>
        InterlockStateChangedAction,

        /// <summary>Stops the slide when the detector becomes interlocked.</summary>
        StopStageAction,

        /// <summary>Extracts the detector when it becomes interlocked.</summary>
        ExtractStageAction,

        /// <summary>Puts the detector in standby when it becomes interlocked.</summary>
        SetStandbyAction
    }
}
