/*
 * Shows the shared periodic-table style values held on PeriodicTableStyle as properties of a
 * settings window, so the window's XAML can bind to them with the window as its own DataContext.
 * Each property reads and writes PeriodicTableStyle directly and keeps no value of its own. The
 * properties raise no change notification, so the pickers are filled in code by UpdateCombos, once
 * at construction and again after a reset.
 */
using NORVOLOR.Extender.Controls.Styles;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// Interaction logic for PeriodicTableVisualSettings.xaml
    /// </summary>
    public partial class PeriodicTableVisualSettings : Window
    {
        /// <summary>
        /// Like every property below, this stores its value only on PeriodicTableStyle, so anything
        /// else that reads that style sees the change too.
        /// </summary>
        public Color BackgroundColor
        {
            get { return PeriodicTableStyle.BackgroundColor ; }
            set { PeriodicTableStyle.BackgroundColor = value; }
        }

        public Color IncludedElementColor
        {
            get { return PeriodicTableStyle.ElementIncludeBackgroundColor; }
            set { PeriodicTableStyle.ElementIncludeBackgroundColor = value; }
        }

        public Color ExcludedElementColor
        {
            get { return PeriodicTableStyle.ElementExcludeBackgroundColor; }
            set { PeriodicTableStyle.ElementExcludeBackgroundColor = value; }
        }

        public Color IdleElementColor
        {
            get { return PeriodicTableStyle.ElementIdleBackgroundColor; }
            set { PeriodicTableStyle.ElementIdleBackgroundColor = value; }
        }

        public Color ElementHighlightColor
        {
            get { return PeriodicTableStyle.ElementHighlightColor; }
            set { PeriodicTableStyle.ElementHighlightColor = value; }
        }

        public Color ElementBorderColor
        {
            get { return PeriodicTableStyle.ElementBorderColor; }
            set { PeriodicTableStyle.ElementBorderColor = value; }
        }

        public FontFamily PeriodicTableFontFamily
        {
            get { return PeriodicTableStyle.PeriodicTableFontFamily; }
            set { PeriodicTableStyle.PeriodicTableFontFamily = value; }
        }

        public FontStyle PeriodicTableFontStyle
        {
            get { return PeriodicTableStyle.PeriodicTableFontStyle; }
            set { PeriodicTableStyle.PeriodicTableFontStyle = value; }
        }

        public double PeriodicTableFontSize
        {
            get { return PeriodicTableStyle.PeriodicTableFontSize ; }
            set { PeriodicTableStyle.PeriodicTableFontSize = value; }
        }

        public Color ElementFontColor
        {
            get { return PeriodicTableStyle.ElementFontColor; }
            set { PeriodicTableStyle.ElementFontColor = value; }
        }

        public PeriodicTableVisualSettings()
        {
            InitializeComponent();

            // Bindings in the XAML resolve these property names against the window itself.
            DataContext = this;
            // This must follow InitializeComponent, because the named pickers exist only once the
            // XAML has loaded.
            UpdateCombos();
        }

        private void ResetStylesButton_Click(object sender, RoutedEventArgs e)
        {
            // ResetStyles changes the style values without notifying the bindings, so UpdateCombos
            // must run next or the pickers keep showing the old selections.
            PeriodicTableStyle.ResetStyles();

            UpdateCombos();
        }

        /// <summary>
        /// Copies each current style value into its matching picker, one picker per property.
        /// </summary>
        private void UpdateCombos()
        {
            BackgroundColorCombo.SelectedColor = this.BackgroundColor;

            IncludedElementColorCombo.SelectedColor = this.IncludedElementColor;
            ExcludedElementColorCombo.SelectedColor = this.ExcludedElementColor;
            IdleElementColorCombo.SelectedColor = this.IdleElementColor;
            ElementBorderColorCombo.SelectedColor = this.ElementBorderColor;
            ElementHighlightColorCombo.SelectedColor = this.ElementHighlightColor;

            // These three combos use SelectedValue, so they show a selection only when the value
            // matches one of the combo's items.
            PeriodicTableFontFamilyCombo.SelectedValue = PeriodicTableFontFamily;
            PeriodicTableFontStyleCombo.SelectedValue = PeriodicTableFontStyle;
            PeriodicTableFontSizeCombo.SelectedValue = PeriodicTableFontSize;
            ElementFontColorCombo.SelectedColor = ElementFontColor;
         }
    }
}
