namespace NORVOLOR.Extender.Acquisition.XSync
{
    /// <summary>
    /// How the microscope's scan synchronises an XSync acquisition.
    /// </summary>
    public enum XSyncMode
    {
        /// <summary>The scan moves the beam and gates the detectors for each pixel.</summary>
        GateAndBeam,

        /// <summary>The scan signals each line; the pixels of a line are timed by the line's dwell.</summary>
        LineSync,

        /// <summary>The scan signals each pixel.</summary>
        PixelSync,

        /// <summary>The acquisition drives the scan, with the pixel dwell of its settings.</summary>
        Master
    }
}
