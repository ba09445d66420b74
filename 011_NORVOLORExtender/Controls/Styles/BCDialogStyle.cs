using System.Windows.Media;

namespace NORVOLOR.Extender.Controls.Styles
{
    /// <summary>
    /// The look of the brightness/contrast dialog: its colours and that of its histogram.
    /// </summary>
    public static class BCDialogStyle
    {
        static BCDialogStyle()
        {
            ResetStyles();
        }

        /// <summary>Gets or sets the background colour.</summary>
        public static Color BackgroundColor { get; set; }

        /// <summary>Gets or sets the text colour.</summary>
        public static Color ForegroundColor { get; set; }

        /// <summary>Gets or sets the histogram's colour.</summary>
        public static Color HistogramColor { get; set; }

        /// <summary>
        /// Sets every style back to its default.
        /// </summary>
        public static void ResetStyles()
        {
            BackgroundColor = Colors.WhiteSmoke;
            ForegroundColor = Colors.Black;
            HistogramColor = Colors.SteelBlue;
        }
    }
}
