/*
 * Builds an offscreen copy of a spectrum viewer for image export, plugging into
 * ImageExportBase<SpectrumViewer>. The constructor derives a default file name from the labels of
 * the viewer's spectrum and WDS scan sources. ConstructExportImageView declines to build a view
 * when neither is present. CloneViewer creates a fresh viewer and copies its writable dependency
 * properties, minus an exclusion list. It lays the copy out at the original's size, then fills it
 * with the original's comparison spectra, energy windows, annotations and content visual by adding
 * the same objects rather than duplicates.
 */
namespace NORVOLOR.Mustang.Controls.Spectrum
{
    using Utilities;
    using ExportImage;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class SpectrumImageExport : ImageExportBase<SpectrumViewer>
    {
        private readonly String defaultFileName;

        public SpectrumImageExport(SpectrumViewer original):
            base(original)
        {
            // The null-conditional chain turns a missing viewer, spectrum, scan or source into a
            // null label instead of throwing.
            var spectrumLabel = original?.Spectrum?.SpectrumSource?.Label;
            var wdsLabel = original?.WdsScan?.SpectrumSource?.Label;

            // When both labels are non-blank they are joined with an underscore, so "A" and "B"
            // give "A_B". Otherwise the name falls back to whichever label is non-blank, and stays
            // empty when neither is.
            this.defaultFileName = String.Empty;
            if (!String.IsNullOrWhiteSpace(spectrumLabel) && !String.IsNullOrWhiteSpace(wdsLabel))
            {
                this.defaultFileName = String.Format(CultureInfo.CurrentCulture, "{0}_{1}", spectrumLabel, wdsLabel);
            }
            else if (!String.IsNullOrWhiteSpace(spectrumLabel))
            {
                this.defaultFileName = spectrumLabel;
            }
            else if (!String.IsNullOrWhiteSpace(wdsLabel))
            {
                this.defaultFileName = wdsLabel;
            }
        }

        public override ExportImageView ConstructExportImageView()
        {
            // Returning null means there is nothing to export, because the viewer has neither a
            // spectrum nor a WDS scan.
            if (base.Original.Spectrum == null && base.Original.WdsScan == null)
            {
                return null;
            }

            return base.ConstructExportImageView();
        }

        protected override ExportType ExportType
        {
            get { return ExportType.Spectrum; }
        }

        protected override IExportImagePropertyPage ConstructPropertyPage()
        {
            return new SpectrumExportProperties(base.Output);
        }

        protected override String DefaultFilename
        {
            get { return this.defaultFileName; }
        }

        protected override ExportImageSettings ExportSettings
        {
            get { return SpectrumExportSettings.Default; }
        }

        protected override SpectrumViewer CloneViewer(SpectrumViewer original)
        {
            var spectrumViewer = new SpectrumViewer();
            // BeginInit defers the clone's initialization until the copied properties and the
            // non-interactive style option have all been set.
            spectrumViewer.BeginInit();
            ImageExportBase<SpectrumViewer>.CopyPropertyValues(original, spectrumViewer, PropertiesToCopy);
            // Margin is excluded from the copy and forced to zero, so the clone carries no offset
            // around the chart.
            spectrumViewer.Margin = new Thickness(0);
            StyleOptions.SetIsViewInteractive(spectrumViewer, false);
            spectrumViewer.EndInit();

            // The split-geometry settings are copied by hand from the original's WdsScanVisual
            // onto the clone's, and only when the original has one.
            if (original.WdsScanVisual != null)
            {
                spectrumViewer.WdsScanVisual.DrawWithSplitGeometry = original.WdsScanVisual.DrawWithSplitGeometry;
                spectrumViewer.WdsScanVisual.SplitRegion = original.WdsScanVisual.SplitRegion;
                spectrumViewer.WdsScanVisual.SplitGeometryDrawType = original.WdsScanVisual.SplitGeometryDrawType;
            }

            // The clone takes the original's actual rendered size. It is measured with unlimited
            // space and then arranged into exactly that rectangle.
            Double originalViewerWidth = original.ActualWidth;
            Double originalViewerHeight = original.ActualHeight;
            spectrumViewer.Width = originalViewerWidth;
            spectrumViewer.Height = originalViewerHeight;

            spectrumViewer.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            spectrumViewer.Arrange(new Rect(0, 0, originalViewerWidth, originalViewerHeight));
            spectrumViewer.UpdateLayout();

            // Creating duplicates of the comparison spectra and adding them to the newly created viewer causes the original 
            // viewer to lose them.  Just add the actual spectra to the new viewer.
            spectrumViewer.ComparisonSpectra.Clear();
            foreach (var originalComparisonSpectrum in original.ComparisonSpectra)
            {
                spectrumViewer.ComparisonSpectra.Add(originalComparisonSpectrum);
            }

            spectrumViewer.EnergyWindows.Clear();
            foreach (var originalEnergyWindow in original.EnergyWindows)
            {
                spectrumViewer.EnergyWindows.Add(originalEnergyWindow);
            }

            spectrumViewer.Annotations.Clear();
            foreach (var originalAnnotation in original.Annotations)
            {
                spectrumViewer.Annotations.Add(originalAnnotation);
            }

            // Content is excluded from the property copy. When the original's content supports
            // export, its export Visual becomes the clone's content instead.
            var originalContentControl = original.Content as ISupportExportVisual;
            if (originalContentControl != null)
            {
                spectrumViewer.Content = originalContentControl.Visual;
            }

            // Layout runs a second time because the collections and content were added after the
            // first pass.
            spectrumViewer.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            spectrumViewer.Arrange(new Rect(0, 0, originalViewerWidth, originalViewerHeight));
            spectrumViewer.UpdateLayout();

            return spectrumViewer;
        }

        /// <remarks>
        /// Excluding <see cref="ContentControl.ContentProperty"/> avoids a clone check based on visual hierarchy membership as 
        /// described in <see cref="ImageExportBase{T}.ShallowCopyDependencyProperty"/>.
        /// </remarks>
        private static readonly IEnumerable<DependencyProperty> PropertiesToCopy =
            WriteableDependencyProperties().Except(new[] { ContentControl.ContentProperty, FrameworkElement.DataContextProperty, SpectrumViewer.InteractionToolProperty, FrameworkElement.MarginProperty }).ToList();
    }
}
