namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// What a detector's slide can do.
    /// </summary>
    public interface ISlideCapabilities
    {
        /// <summary>Gets a value indicating whether a motor drives the slide.</summary>
        bool HasMotorControl { get; }
    }
}
