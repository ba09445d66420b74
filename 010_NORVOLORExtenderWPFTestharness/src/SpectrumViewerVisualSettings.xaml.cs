using NORVOLOR.Extender.Controls;
using NORVOLOR.Extender.Controls.Styles;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// Interaction logic for SpectrumViewerVisualSettings.xaml
    /// </summary>
    public partial class SpectrumViewerVisualSettings : Window
    {
        /// <summary>
        /// Gets or sets the spectrum background color.
        /// </summary>
        public Color SpectrumBackgroundColor
        {
            // Each property here only forwards to the static SpectrumViewerStyle, so the window
            // keeps no state of its own. A change made here stays after the window closes and is
            // seen by anything else reading that style.
            get => SpectrumViewerStyle.SpectrumBackgroundColor;
            set => SpectrumViewerStyle.SpectrumBackgroundColor = value;
        }
        /// <summary>
        /// Gets or sets the spectrum label text color.
        /// </summary>

        public Color SpectrumLabelTextColor
        {
            get => SpectrumViewerStyle.SpectrumLabelTextColor;
            set => SpectrumViewerStyle.SpectrumLabelTextColor = value;
        }

        /// <summary>
        /// Gets or sets the axis text color.
        /// </summary>
        public Color AxisTextColor
        {
            get => SpectrumViewerStyle.AxisTextColor;
            set => SpectrumViewerStyle.AxisTextColor = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether is axis lines visible.
        /// </summary>
        public bool IsAxisLinesVisible
        {
            get => SpectrumViewerStyle.IsAxisLineVisible;
            set => SpectrumViewerStyle.IsAxisLineVisible = value;
        }

        /// <summary>
        /// Gets or sets the axis color.
        /// </summary>
        public Color AxisColor
        {
            get => SpectrumViewerStyle.AxisColor;
            set => SpectrumViewerStyle.AxisColor = value;
        }


        /// <summary>
        /// Gets or sets the color of the spectrum visual fill.
        /// </summary>
        public Color SpectrumVisualFillColor
        {
            get => SpectrumViewerStyle.SpectrumVisualFillColor;
            set => SpectrumViewerStyle.SpectrumVisualFillColor = value;
        }


        /// <summary>
        /// Gets or sets the color of the spectrum peak label border.
        /// </summary>
        public Color SpectrumPeakLabelBorderColor
        {
            get => SpectrumViewerStyle.SpectrumPeakLabelBorderColor;
            set => SpectrumViewerStyle.SpectrumPeakLabelBorderColor = value;
        }

        /// <summary>
        /// Gets or sets the color of the spectrum peak label background.
        /// </summary>
        public Color SpectrumPeakLabelBackgroundColor
        {
            get => SpectrumViewerStyle.SpectrumPeakLabelBackgroundColor;
            set => SpectrumViewerStyle.SpectrumPeakLabelBackgroundColor = value;
        }

        /// <summary>
        /// Gets or sets the color of the spectrum peak label text.
        /// </summary>
        public Color SpectrumPeakLabelTextColor
        {
            get => SpectrumViewerStyle.SpectrumPeakLabelTextColor;
            set => SpectrumViewerStyle.SpectrumPeakLabelTextColor = value;
        }

        /// <summary>
        /// Gets or sets the color of the alternate peak label background.
        /// </summary>
        public Color AlternatePeakLabelBackgroundColor
        {
            // Maps onto AlternatePeakLabelBackground, whose name lacks the Color suffix.
            get => SpectrumViewerStyle.AlternatePeakLabelBackground;
            set => SpectrumViewerStyle.AlternatePeakLabelBackground = value;
        }

        /// <summary>
        /// Gets or sets the color of the alternate peak label text.
        /// </summary>
        public Color AlternatePeakLabelTextColor
        {
            get => SpectrumViewerStyle.AlternatePeakLabelTextColor;
            set => SpectrumViewerStyle.AlternatePeakLabelTextColor = value;
        }

        /// <summary>
        /// Gets or sets the axis font sizes.
        /// </summary>
        public double AxisFontSizes
        {
            // The XAML binds to the name AxisFontSizes, not AxisFontSize. Renaming either side
            // breaks the binding without a compile error.
            get => SpectrumViewerStyle.AxisFontSize;
            set => SpectrumViewerStyle.AxisFontSize = value;
        }

        /// <summary>
        /// Gets or sets the axis label margin.
        /// </summary>
        public Thickness AxisLabelMargin
        {
            // The margin combo lists only uniform Thickness values 0, 2, 4 and 6, so a style
            // margin that differs per side selects nothing.
            get => SpectrumViewerStyle.AxisLabelMargin;
            set => SpectrumViewerStyle.AxisLabelMargin = value;
        }

        /// <summary>
        /// Gets or sets the length of the axis major tick.
        /// </summary>
        public double AxisMajorTickLength
        {
            get => SpectrumViewerStyle.AxisMajorTickLength;
            set => SpectrumViewerStyle.AxisMajorTickLength = value;
        }

        /// <summary>
        /// Gets or sets the length of the axis minor tick.
        /// </summary>
        public double AxisMinorTickLength
        {
            get => SpectrumViewerStyle.AxisMinorTickLength;
            set => SpectrumViewerStyle.AxisMinorTickLength = value;
        }

        /// <summary>
        /// Gets or sets the length of the axis sub minor tick.
        /// </summary>
        public double AxisSubMinorTickLength
        {
            get => SpectrumViewerStyle.AxisSubMinorTickLength;
            set => SpectrumViewerStyle.AxisSubMinorTickLength = value;
        }

        /// <summary>
        /// Gets or sets the double value for the thickness of the axis line.
        /// </summary>
        public double AxisLineThickness
        {
            get => SpectrumViewerStyle.AxisLineThickness;
            set => SpectrumViewerStyle.AxisLineThickness = value;
        }

        /// <summary>
        /// Gets or sets the quantitative results background color.
        /// </summary>
        public Color QuantResultsBackgroundColor
        {
            get => SpectrumViewerStyle.QuantResultsBackgroundColor;
            set => SpectrumViewerStyle.QuantResultsBackgroundColor = value;
        }

        /// <summary>
        /// Gets or sets the quantitative results background opacity.
        /// </summary>
        public double QuantResultsBackgroundOpacity
        {
            get => SpectrumViewerStyle.QuantResultsBackgroundOpacity;
            set => SpectrumViewerStyle.QuantResultsBackgroundOpacity = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show results.
        /// </summary>
        public bool ShowQuantResults
        {
            get => SpectrumViewerStyle.ShowQuantResults;
            set => SpectrumViewerStyle.ShowQuantResults = value;
        }

        /// <summary>
        /// Gets or sets the quantitative results format.
        /// </summary>
        public QuantResultFormat QuantResultsFormat
        {
            get => SpectrumViewerStyle.QuantResultsFormat;
            set => SpectrumViewerStyle.QuantResultsFormat = value;
        }

        /// <summary>
        /// Gets or sets the quantitative results category.
        /// </summary>
        public QuantResultCategory QuantResultsCategory
        {
            get => SpectrumViewerStyle.QuantResultsCategory;
            set => SpectrumViewerStyle.QuantResultsCategory = value;
        }

        /// <summary>
        /// InitializeComponent must run first, because it creates the named controls that the next
        /// two lines rely on.
        /// </summary>
        public SpectrumViewerVisualSettings()
        {
            this.InitializeComponent();
            // The XAML bindings resolve against this window's own forwarding properties.
            this.DataContext = this;
            this.UpdateComboBoxes();
        }

        /// <summary>
        /// This window raises no property-change notifications, so the bindings cannot see what
        /// ResetStyles changed. The controls are therefore updated by hand afterwards.
        /// </summary>
        private void ResetStyle_click(object sender, RoutedEventArgs e)
        {
            SpectrumViewerStyle.ResetStyles();
            this.UpdateComboBoxes();
        }

        /// <summary>
        /// Copies every style value into its control. A control added to the XAML must also be
        /// added here, or it keeps showing the old value after Reset.
        /// </summary>
        private void UpdateComboBoxes()
        {
            this.cbSpectrumBackgroundColor.SelectedColor = SpectrumViewerStyle.SpectrumBackgroundColor;
            this.cbSpectrumForegroundColor.SelectedColor = SpectrumViewerStyle.SpectrumLabelTextColor;
            this.cbAxisTextColor.SelectedColor = SpectrumViewerStyle.AxisTextColor;
            this.cbAxisLinesVisible.IsChecked = SpectrumViewerStyle.IsAxisLineVisible;
            this.cbAxisColor.SelectedColor = SpectrumViewerStyle.AxisColor;
            this.cbSpectrumVisualFillColor.SelectedColor = SpectrumViewerStyle.SpectrumVisualFillColor;
            this.cbSpectrumLabelChromeBorderBrushColor.SelectedColor = SpectrumViewerStyle.SpectrumPeakLabelBorderColor;
            this.cbSpectrumLabelChromeBackgroundColor.SelectedColor = SpectrumViewerStyle.SpectrumPeakLabelBackgroundColor;
            this.cbSpectrumLabelViewForegroundColor.SelectedColor = SpectrumViewerStyle.SpectrumPeakLabelTextColor;
            this.cbMainSpectrumLabelBackgroundColor.SelectedColor = SpectrumViewerStyle.AlternatePeakLabelBackground;
            this.cbMainSpectrumLabelForegroundColor.SelectedColor = SpectrumViewerStyle.AlternatePeakLabelTextColor;


            // SelectedValue only matches an item equal to the value. A value outside the XAML
            // lists, such as a font size of 9, leaves that combo with no selection.
            this.cbAxisFontSize.SelectedValue = SpectrumViewerStyle.AxisFontSize;
            this.cbAxisLabelMargin.SelectedValue = SpectrumViewerStyle.AxisLabelMargin;
            this.cbAxisMajorTickLength.SelectedValue = SpectrumViewerStyle.AxisMajorTickLength;
            this.cbAxisMinorTickLength.SelectedValue = SpectrumViewerStyle.AxisMinorTickLength;
            this.cbAxisSubMinorTickLength.SelectedValue = SpectrumViewerStyle.AxisSubMinorTickLength;
            this.cbAxisLineThickness.SelectedValue = SpectrumViewerStyle.AxisLineThickness;



            this.cbQuantResultsBackgroundColor.SelectedColor = SpectrumViewerStyle.QuantResultsBackgroundColor;
            // Opacity offers 0, 0.25, 0.5, 0.75 and 1, so a value such as 0.3 shows no selection.
            this.cbQuantResultsBackgroundOpacity.SelectedValue = SpectrumViewerStyle.QuantResultsBackgroundOpacity;
            // The enum combos list the Enum.GetValues results, so any defined member matches an
            // item.
            this.cbQuantResultsFormat.SelectedValue = SpectrumViewerStyle.QuantResultsFormat;
            this.cbQuantResultsCategory.SelectedValue = SpectrumViewerStyle.QuantResultsCategory;
            this.cbQuantResultsVisible.IsChecked = SpectrumViewerStyle.ShowQuantResults;
        }
    }
}
