using System.Windows.Media;

namespace NORVOLOR.Extender.Controls.Styles
{
    /// <summary>
    /// The look of the image viewers, read by each <see cref="ImageViewer"/> as it draws.
    /// </summary>
    public static class ImageViewerStyle
    {
        static ImageViewerStyle()
        {
            ResetStyles();
        }

        /// <summary>Gets or sets the colour behind the image.</summary>
        public static Color BackgroundColor { get; set; }

        /// <summary>Gets or sets the colour of the header and scale bar.</summary>
        public static Color ForegroundColor { get; set; }

        /// <summary>Gets or sets the font family of the header.</summary>
        public static FontFamily HeaderFontFamily { get; set; }

        /// <summary>Gets or sets the font size of the header.</summary>
        public static double HeaderFontSize { get; set; }

        /// <summary>Gets or sets the font size of the scale bar's text.</summary>
        public static double ScaleBarFontSize { get; set; }

        /// <summary>
        /// Sets every style back to its default.
        /// </summary>
        public static void ResetStyles()
        {
            BackgroundColor = Colors.Black;
            ForegroundColor = Colors.Yellow;
            HeaderFontFamily = new FontFamily("Segoe UI");
            HeaderFontSize = 12;
            ScaleBarFontSize = 10;
        }
    }
}
