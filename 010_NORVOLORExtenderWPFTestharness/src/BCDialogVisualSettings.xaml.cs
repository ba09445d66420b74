using System.Windows;
using System.Windows.Media;
using NORVOLOR.Extender.Controls.Styles;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// UI to set the visual styles of the brightness/contrast dialog.
    /// </summary>
    public partial class BCDialogVisualSettings : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BCDialogVisualSettings"/> class.
        /// </summary>
        public BCDialogVisualSettings()
        {
            InitializeComponent();
            DataContext = this;
            UpdateCombos();
        }

        /// <summary>Gets or sets the dialog's background colour.</summary>
        public Color BackgroundColor
        {
            get { return BCDialogStyle.BackgroundColor; }
            set { BCDialogStyle.BackgroundColor = value; }
        }

        /// <summary>Gets or sets the dialog's text colour.</summary>
        public Color ForegroundColor
        {
            get { return BCDialogStyle.ForegroundColor; }
            set { BCDialogStyle.ForegroundColor = value; }
        }

        /// <summary>Gets or sets the colour of the dialog's histogram.</summary>
        public Color HistogramColor
        {
            get { return BCDialogStyle.HistogramColor; }
            set { BCDialogStyle.HistogramColor = value; }
        }

        private void ResetStyleButton_Click(object sender, RoutedEventArgs e)
        {
            BCDialogStyle.ResetStyles();
            // These properties raise no change notification, so the reset values are pushed into
            // the combos directly.
            UpdateCombos();
        }

        private void UpdateCombos()
        {
            BackgroundColorCombo.SelectedColor = BackgroundColor;
            ForegroundColorCombo.SelectedColor = ForegroundColor;
            HistogramColorCombo.SelectedColor = HistogramColor;
        }
    }
}
