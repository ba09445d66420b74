using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NORVOLOR.Mustang.Controls.Utilities;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls.ExportImage
{
    /// <summary>
    /// Exports an element as an image with its export settings: to a file, the clipboard, a
    /// printer or a new mail message. As a view it shows the element's settings page.
    /// </summary>
    public class ExportImageView : UserControl
    {
        private readonly ISupportExportImage export;

        /// <summary>Initializes the view of an export.</summary>
        public ExportImageView(ISupportExportImage export)
        {
            this.export = export ?? throw new ArgumentNullException(nameof(export));
            PropertyPage = export.ConstructPropertyPage();
            Content = PropertyPage as UIElement;
        }

        /// <summary>Gets the settings page of the export.</summary>
        public IExportImagePropertyPage PropertyPage { get; }

        /// <summary>Asks for a file name and saves the image in the format of the settings.</summary>
        public void QuickSave()
        {
            // None falls back to PNG, so the dialog always has an extension and a filter.
            var format = export.ExportSettings.ExportFormat == ExportFormat.None ? ExportFormat.png : export.ExportSettings.ExportFormat;
            var settings = new FileDialogSettings { DefaultFileName = export.DefaultFilename, DefaultExtension = format.ToString() };
            // For example "PNG" with "*.png".
            settings.Filters.Add(new FileDialogFilter(format.ToString().ToUpperInvariant(), "*." + format));
            var results = DialogUtilities.ShowSaveFileDialog(settings);
            if (results.Success)
            {
                Save(results.FileName, format);
            }
        }

        /// <summary>Puts the image on the clipboard.</summary>
        public void QuickCopy()
        {
            ClipboardHelper.TrySetImage(RenderImage());
        }

        /// <summary>Prints the image on a printer the user picks.</summary>
        public void QuickPrint()
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() == true)
            {
                var image = RenderImage();
                var visual = new DrawingVisual();
                using (var context = visual.RenderOpen())
                {
                    // The image fills the printable width and keeps its aspect ratio: an 800×600
                    // image on a 768-wide area prints at 768×576.
                    context.DrawImage(image, new Rect(0, 0, dialog.PrintableAreaWidth, dialog.PrintableAreaWidth * image.Height / image.Width));
                }
                dialog.PrintVisual(visual, export.DefaultFilename);
            }
        }

        /// <summary>Saves the image as PNG in the temporary folder and opens a new mail message that names it.</summary>
        public void QuickEmail()
        {
            // The extension is stripped because ".png" is appended below.
            var name = string.IsNullOrEmpty(export.DefaultFilename) ? "Image" : Path.GetFileNameWithoutExtension(export.DefaultFilename);
            var path = Path.Combine(Path.GetTempPath(), name + ".png");
            Save(path, ExportFormat.png);
            // The mail names the file's path in its body; both parts are escaped so spaces and
            // symbols survive in the URI.
            Process.Start("mailto:?subject=" + Uri.EscapeDataString(name) + "&body=" + Uri.EscapeDataString(path));
        }

        /// <summary>Renders the element at the size and resolution of its settings.</summary>
        public BitmapSource RenderImage()
        {
            var settings = export.ExportSettings;
            // A DPI of zero or less means 96.
            var dpi = settings.ExportDpi > 0 ? settings.ExportDpi : 96;
            // An unknown unit name falls back to pixels.
            var unit = LengthUnits.AllUnits.FirstOrDefault(u => u.Name == settings.SizeUnits) ?? LengthUnits.Pixels;
            // Sizes are in 96-DPI units, and the DPI only changes the bitmap's pixel count. A size
            // of zero or less becomes NaN, which leaves that dimension to the element.
            var width = settings.Width > 0 ? unit.ToPixels(settings.Width, 96) : double.NaN;
            var height = settings.Height > 0 ? unit.ToPixels(settings.Height, 96) : double.NaN;
            // When the aspect ratio is kept, only one dimension is passed: the width if
            // FavourWidth, otherwise the height.
            if (settings.KeepAspectRatio)
            {
                if (settings.FavourWidth)
                {
                    height = double.NaN;
                }
                else
                {
                    width = double.NaN;
                }
            }
            var visual = export.Visual;
            // The finally block unloads the visual even when sizing or rendering throws.
            try
            {
                export.SetSize(width, height, settings.KeepAspectRatio);
                // A NaN width or height means automatic, so the laid-out size is used.
                var size = new Size(double.IsNaN(visual.Width) ? visual.ActualWidth : visual.Width,
                                    double.IsNaN(visual.Height) ? visual.ActualHeight : visual.Height);
                visual.Measure(size);
                visual.Arrange(new Rect(size));
                visual.UpdateLayout();
                // The pixel size scales by DPI/96: 200 units at 192 DPI is 400 px. Math.Max keeps
                // each side at least 1 px, since RenderTargetBitmap rejects a zero size.
                var bitmap = new RenderTargetBitmap(
                    Math.Max(1, (int)Math.Ceiling(size.Width * dpi / 96)), Math.Max(1, (int)Math.Ceiling(size.Height * dpi / 96)),
                    dpi, dpi, PixelFormats.Pbgra32);
                bitmap.Render(visual);
                // Frozen so the bitmap is immutable and can be used from other threads.
                bitmap.Freeze();
                return bitmap;
            }
            finally
            {
                export.UnloadVisual();
            }
        }

        private void Save(string fileName, ExportFormat format)
        {
            BitmapEncoder encoder;
            switch (format)
            {
                case ExportFormat.bmp:
                    encoder = new BmpBitmapEncoder();
                    break;
                case ExportFormat.gif:
                    encoder = new GifBitmapEncoder();
                    break;
                case ExportFormat.jpeg:
                    encoder = new JpegBitmapEncoder();
                    break;
                case ExportFormat.tiff:
                    encoder = new TiffBitmapEncoder();
                    break;
                case ExportFormat.wmp:
                    encoder = new WmpBitmapEncoder();
                    break;
                // This case also covers None, so every format saves something.
                default:
                    encoder = new PngBitmapEncoder();
                    break;
            }
            encoder.Frames.Add(BitmapFrame.Create(RenderImage()));
            // FileMode.Create overwrites an existing file.
            using (var stream = new FileStream(fileName, FileMode.Create))
            {
                encoder.Save(stream);
            }
        }
    }
}
