using System.Windows;
using System.Windows.Markup;
using NORVOLOR.Mustang.Controls.ExportImage;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// Exports the visual of a key's legend as an image; the export draws a copy of the visual
    /// (made through XAML), so the one on screen is left alone.
    /// </summary>
    public class ImageKeyExport : ImageExportBase<FrameworkElement>
    {
        public ImageKeyExport(FrameworkElement original) : base(original)
        {
        }

        protected override ExportImageSettings ExportSettings => CustomizableImageKeySettings.Default;

        protected override ExportType ExportType => ExportType.CustomizableImage;

        protected override IExportImagePropertyPage ConstructPropertyPage()
        {
            return null;
        }

        protected override FrameworkElement CloneViewer(FrameworkElement original)
        {
            var clone = (FrameworkElement)XamlReader.Parse(XamlWriter.Save(original));
            clone.Width = original.ActualWidth;
            clone.Height = original.ActualHeight;
            clone.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            clone.Arrange(new Rect(0, 0, original.ActualWidth, original.ActualHeight));
            clone.UpdateLayout();
            return clone;
        }
    }
}
