/*
 * Window that edits image-viewer appearance: each property reads and writes the matching
 * ImageViewerStyle member directly, so a change made here takes effect in that style immediately
 * and is not buffered. The window is its own DataContext, so its bindings target these forwarding
 * properties.
 */
using System.Windows;
using NORVOLOR.Extender.Controls.Styles;

namespace NORVOLOR.Extender.WPF.Testharness
{
    public partial class ImageViewerVisualSettings : Window
    {
        public System.Windows.Media.Color BackgroundColor
        {
            get => ImageViewerStyle.BackgroundColor;
            set => ImageViewerStyle.BackgroundColor = value;
        }

        public System.Windows.Media.Color ForegroundColor
        {
            get => ImageViewerStyle.ForegroundColor;
            set => ImageViewerStyle.ForegroundColor = value;
        }

        public System.Windows.Media.FontFamily HeaderFontFamily
        {
            get => ImageViewerStyle.HeaderFontFamily;
            set => ImageViewerStyle.HeaderFontFamily = value;
        }

        public double HeaderFontSize
        {
            get => ImageViewerStyle.HeaderFontSize;
            set => ImageViewerStyle.HeaderFontSize = value;
        }

        public double ScaleBarFontSize
        {
            get => ImageViewerStyle.ScaleBarFontSize;
            set => ImageViewerStyle.ScaleBarFontSize = value;
        }

        public ImageViewerVisualSettings()
        {
            InitializeComponent();
            this.DataContext = this;

            // The combo selections are set from the current style values, because the combos do
            // not read them on their own when the window opens.
            UpdateCombos();
        }

        private void OnResetStyle(object sender, RoutedEventArgs e)
        {
            // After the style is reset, the combos still show the old selections until
            // UpdateCombos copies the restored values back into them.
            ImageViewerStyle.ResetStyles();
            UpdateCombos();
        }

        private void UpdateCombos()
        {
            BackgroundColorCombo.SelectedColor = BackgroundColor;
            ForegroundColorCombo.SelectedColor = ForegroundColor;
            ScaleBarFontSizeCombo.SelectedValue = ScaleBarFontSize;
            HeaderFontFamilyCombo.SelectedValue = HeaderFontFamily;
            HeaderFontSizeCombo.SelectedValue = HeaderFontSize;
        }
    }
}
