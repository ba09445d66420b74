using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Data
{
    /// <summary>
    /// An area scanned by the beam: its region and chords on the image, and the full-scale
    /// deflection (the field width in mm that the image's unit width stands for).
    /// </summary>
    public class ScannedAreaOfInterest : MicroscopeAreaOfInterest
    {
        public RegionBase Region { get; set; }

        public ChordList ChordList { get; set; }

        public double FullScaleDeflectionmm { get; set; }
    }
}
