using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Extender.Controls.Styles
{
    /// <summary>
    /// The look of the spectrum viewers, read by each <see cref="SpectrumViewer"/> as it draws.
    /// </summary>
    public static class SpectrumViewerStyle
    {
        static SpectrumViewerStyle()
        {
            ResetStyles();
        }

        /// <summary>Gets or sets the colour behind the spectrum.</summary>
        public static Color SpectrumBackgroundColor { get; set; }

        /// <summary>Gets or sets the colour of the spectrum's label.</summary>
        public static Color SpectrumLabelTextColor { get; set; }

        /// <summary>Gets or sets the colour of the axis text.</summary>
        public static Color AxisTextColor { get; set; }

        /// <summary>Gets or sets a value indicating whether the axis lines are drawn.</summary>
        public static bool IsAxisLineVisible { get; set; }

        /// <summary>Gets or sets the colour of the axes.</summary>
        public static Color AxisColor { get; set; }

        /// <summary>Gets or sets the fill colour of the spectrum.</summary>
        public static Color SpectrumVisualFillColor { get; set; }

        /// <summary>Gets or sets the border colour of the peak labels.</summary>
        public static Color SpectrumPeakLabelBorderColor { get; set; }

        /// <summary>Gets or sets the background of the peak labels.</summary>
        public static Color SpectrumPeakLabelBackgroundColor { get; set; }

        /// <summary>Gets or sets the text colour of the peak labels.</summary>
        public static Color SpectrumPeakLabelTextColor { get; set; }

        /// <summary>Gets or sets the background of the peak labels not on the spectrum (those of comparison spectra).</summary>
        public static Color AlternatePeakLabelBackground { get; set; }

        /// <summary>Gets or sets the text colour of the peak labels not on the spectrum (those of comparison spectra).</summary>
        public static Color AlternatePeakLabelTextColor { get; set; }

        /// <summary>Gets or sets the font size of the axis text.</summary>
        public static double AxisFontSize { get; set; }

        /// <summary>Gets or sets the margin around the axis labels.</summary>
        public static Thickness AxisLabelMargin { get; set; }

        /// <summary>Gets or sets the length of the major ticks.</summary>
        public static double AxisMajorTickLength { get; set; }

        /// <summary>Gets or sets the length of the minor ticks.</summary>
        public static double AxisMinorTickLength { get; set; }

        /// <summary>Gets or sets the length of the sub-minor ticks.</summary>
        public static double AxisSubMinorTickLength { get; set; }

        /// <summary>Gets or sets the thickness of the axis lines.</summary>
        public static double AxisLineThickness { get; set; }

        /// <summary>Gets or sets the background of the quant results.</summary>
        public static Color QuantResultsBackgroundColor { get; set; }

        /// <summary>Gets or sets the opacity of the quant results' background.</summary>
        public static double QuantResultsBackgroundOpacity { get; set; }

        /// <summary>Gets or sets a value indicating whether the quant results are shown.</summary>
        public static bool ShowQuantResults { get; set; }

        /// <summary>Gets or sets how each quant result is written.</summary>
        public static QuantResultFormat QuantResultsFormat { get; set; }

        /// <summary>Gets or sets which value of each quant result is shown.</summary>
        public static QuantResultCategory QuantResultsCategory { get; set; }

        /// <summary>
        /// Sets every style back to its default.
        /// </summary>
        public static void ResetStyles()
        {
            SpectrumBackgroundColor = Colors.White;
            SpectrumLabelTextColor = Colors.Black;
            AxisTextColor = Colors.Black;
            IsAxisLineVisible = true;
            AxisColor = Colors.Black;
            SpectrumVisualFillColor = Colors.Gold;
            SpectrumPeakLabelBorderColor = Colors.Gray;
            SpectrumPeakLabelBackgroundColor = Colors.White;
            SpectrumPeakLabelTextColor = Colors.Black;
            AlternatePeakLabelBackground = Colors.LightGray;
            AlternatePeakLabelTextColor = Colors.DimGray;
            AxisFontSize = 10;
            AxisLabelMargin = new Thickness(2);
            AxisMajorTickLength = 8;
            AxisMinorTickLength = 4;
            AxisSubMinorTickLength = 2;
            AxisLineThickness = 1;
            QuantResultsBackgroundColor = Colors.White;
            QuantResultsBackgroundOpacity = 0.75;
            ShowQuantResults = true;
            QuantResultsFormat = QuantResultFormat.Symbol;
            QuantResultsCategory = QuantResultCategory.WeightPercent;
        }
    }
}
