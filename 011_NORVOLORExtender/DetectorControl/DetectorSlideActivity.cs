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
        DrivingOut,

        /// <summary>Moving out on its own, as the protection of the detector retracts it.</summary>
        MovingOutAutoRetract,

        /// <summary>The name the harness gives <see cref="Idle"/>.</summary>
        NotMoving = Idle,

        /// <summary>The name the harness gives <see cref="DrivingIn"/>.</summary>
        MovingIn = DrivingIn,

        /// <summary>The name the harness gives <see cref="DrivingOut"/>.</summary>
        MovingOut = DrivingOut
    }
}
