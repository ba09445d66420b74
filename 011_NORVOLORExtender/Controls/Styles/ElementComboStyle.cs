using System.Windows.Media;

namespace NORVOLOR.Extender.Controls.Styles
{
    /// <summary>
    /// The look of the element combos, read by each <see cref="ElementCombo"/> as it is created.
    /// </summary>
    public static class ElementComboStyle
    {
        static ElementComboStyle()
        {
            ResetStyles();
        }

        /// <summary>Gets or sets the background colour.</summary>
        public static Color Background { get; set; }

        /// <summary>Gets or sets the text colour.</summary>
        public static Color Foreground { get; set; }

        /// <summary>Gets or sets the font size.</summary>
        public static double ComboFontSize { get; set; }

        /// <summary>
        /// Sets every style back to its default.
        /// </summary>
        public static void ResetStyles()
        {
            Background = Colors.White;
            Foreground = Colors.Black;
            ComboFontSize = 12;
        }
    }
}
