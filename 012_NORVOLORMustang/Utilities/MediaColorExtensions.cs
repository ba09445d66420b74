using System.Windows.Media;

namespace NORVOLOR.Mustang.Utilities
{
    /// <summary>
    /// Colour conversions.
    /// </summary>
    public static class MediaColorExtensions
    {
        /// <summary>A colour from a packed 0xAARRGGBB integer.</summary>
        public static Color FromArgb(int argb)
        {
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}
