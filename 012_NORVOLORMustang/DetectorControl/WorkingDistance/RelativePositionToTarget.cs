namespace NORVOLOR.Mustang.DetectorControl.WorkingDistance
{
    /// <summary>
    /// How close the working distance is to its recommended value.
    /// </summary>
    public enum RelativePositionToTarget
    {
        /// <summary>Far from the recommended value.</summary>
        OffTarget,

        /// <summary>Close to the recommended value.</summary>
        NearTarget,

        /// <summary>At the recommended value.</summary>
        OnTarget
    }
}
