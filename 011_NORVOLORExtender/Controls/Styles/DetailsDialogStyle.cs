using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Extender.Controls.Styles
{
    /// <summary>
    /// The look of the details dialogs: colours and fonts of their headers and details. Shared by
    /// every dialog of the process.
    /// </summary>
    public static class DetailsDialogStyle
    {
        static DetailsDialogStyle()
        {
            ResetStyles();
        }

        /// <summary>Gets or sets the dialog's background colour.</summary>
        public static Color DialogBackgroundColor { get; set; }

        /// <summary>Gets or sets the colour of the header text.</summary>
        public static Color HeaderTextColor { get; set; }

        /// <summary>Gets or sets the colour of the details text.</summary>
        public static Color DetailsTextColor { get; set; }

        /// <summary>Gets or sets the font family of the header text.</summary>
        public static FontFamily HeaderTextFontFamily { get; set; }

        /// <summary>Gets or sets the font style of the header text.</summary>
        public static FontStyle HeaderTextFontStyle { get; set; }

        /// <summary>Gets or sets the size of the header text.</summary>
        public static double HeaderTextSize { get; set; }

        /// <summary>Gets or sets the font family of the details text.</summary>
        public static FontFamily DetailsTextFontFamily { get; set; }

        /// <summary>Gets or sets the font style of the details text.</summary>
        public static FontStyle DetailsTextFontStyle { get; set; }

        /// <summary>Gets or sets the size of the details text.</summary>
        public static double DetailsTextSize { get; set; }

        /// <summary>
        /// Sets every style back to its default.
        /// </summary>
        public static void ResetStyles()
        {
            DialogBackgroundColor = Colors.White;
            HeaderTextColor = Colors.Black;
            DetailsTextColor = Colors.DimGray;
            HeaderTextFontFamily = new FontFamily("Segoe UI");
            HeaderTextFontStyle = FontStyles.Normal;
            HeaderTextSize = 14;
            DetailsTextFontFamily = new FontFamily("Segoe UI");
            DetailsTextFontStyle = FontStyles.Normal;
            DetailsTextSize = 12;
        }
    }
}
