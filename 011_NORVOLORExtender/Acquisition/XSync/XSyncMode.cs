namespace NORVOLOR.Extender.Acquisition.XSync
{
    /// <summary>
    /// How the microscope's scan synchronises an XSync acquisition.
    /// </summary>
    public enum XSyncMode
    {
        /// <summary>The scan moves the beam and gates the detectors for each pixel.</summary>
        GateAndBeam
    }
}
