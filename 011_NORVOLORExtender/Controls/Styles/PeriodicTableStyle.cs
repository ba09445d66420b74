using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Extender.Controls.Styles
{
    /// <summary>
    /// The look of the periodic tables, read by each <see cref="PeriodicTableControl"/> as it
    /// colours its elements.
    /// </summary>
    public static class PeriodicTableStyle
    {
        static PeriodicTableStyle()
        {
            ResetStyles();
        }

        /// <summary>Gets or sets the colour behind the table.</summary>
        public static Color BackgroundColor { get; set; }

        /// <summary>Gets or sets the background of an included element.</summary>
        public static Color ElementIncludeBackgroundColor { get; set; }

        /// <summary>Gets or sets the background of an excluded element.</summary>
        public static Color ElementExcludeBackgroundColor { get; set; }

        /// <summary>Gets or sets the background of an element neither included nor excluded.</summary>
        public static Color ElementIdleBackgroundColor { get; set; }

        /// <summary>Gets or sets the border of the selected element.</summary>
        public static Color ElementHighlightColor { get; set; }

        /// <summary>Gets or sets the border of the other elements.</summary>
        public static Color ElementBorderColor { get; set; }

        /// <summary>Gets or sets the font family of the element symbols.</summary>
        public static FontFamily PeriodicTableFontFamily { get; set; }

        /// <summary>Gets or sets the font style of the element symbols.</summary>
        public static FontStyle PeriodicTableFontStyle { get; set; }

        /// <summary>Gets or sets the font size of the element symbols.</summary>
        public static double PeriodicTableFontSize { get; set; }

        /// <summary>Gets or sets the colour of the element symbols.</summary>
        public static Color ElementFontColor { get; set; }

        /// <summary>
        /// Sets every style back to its default.
        /// </summary>
        public static void ResetStyles()
        {
            BackgroundColor = Colors.White;
            ElementIncludeBackgroundColor = Colors.LightGreen;
            ElementExcludeBackgroundColor = Colors.LightCoral;
            ElementIdleBackgroundColor = Colors.WhiteSmoke;
            ElementHighlightColor = Colors.Blue;
            ElementBorderColor = Colors.Gray;
            PeriodicTableFontFamily = new FontFamily("Segoe UI");
            PeriodicTableFontStyle = FontStyles.Normal;
            PeriodicTableFontSize = 12;
            ElementFontColor = Colors.Black;
        }
    }
}
