using NORVOLOR.Mustang.Data.Image;

namespace NORVOLOR.Mustang.Data.Ebsd
{
    /// <summary>
    /// The Hough transform of an EBSD pattern: one intensity a pixel, rows of ImageWidth values.
    /// </summary>
    public class HoughImage : ImageData
    {
        /// <summary>Gets or sets the intensities, row by row.</summary>
        public float[] Values { get; set; }
    }
}
