namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// What a detector's slide is doing.
    /// </summary>
    public enum DetectorSlideActivity
    {
        /// <summary>Standing still.</summary>
        Idle,

        /// <summary>Moving in.</summary>
        DrivingIn,

        /// <summary>Moving out.</summary>
        DrivingOut
    }
}
