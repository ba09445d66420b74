using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.BrightnessContrastDialog
{
    /// <summary>
    /// Width is relative: the block's share is Width over the total.
    /// </summary>
    public class DiscretePaletteBlock
    {
        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public int Width { get; set; }
    }
}
