namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// A detector slide's position and activity.
    /// </summary>
    public interface ISlideStatus
    {
        /// <summary>Gets where the slide is.</summary>
        DetectorSlidePositionState PositionState { get; }

        /// <summary>Gets what the slide is doing.</summary>
        DetectorSlideActivity Activity { get; }
    }
}
