using System;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Project.Core.Entity.Data.Image
{
    /// <summary>
    /// The viewer that an image's key shows when the mouse is over it.
    /// </summary>
    public enum CustomHoverViewerType
    {
        None,
        Histogram,
        GrainBoundaries,
        SpecialBoundaries,
        PhaseStatistics,
        PhaseDiscriminationStatistics,
        EdsLayers,
    }

    /// <summary>
    /// What an image's key shows of it: its names, its colour, and the hover viewer with the data
    /// for it.
    /// </summary>
    public interface IImageCorrectionLegendInformation
    {
        string ShortName { get; }

        string LongName { get; }

        Color LegendColor { get; }

        CustomHoverViewerType CustomHoverViewer { get; }

        /// <summary>The data the hover viewer shows (a HistogramHoverData for a histogram, ...).</summary>
        object HoverData { get; }

        /// <summary>The store the image is kept in.</summary>
        object StorageManager { get; }
    }

    /// <summary>
    /// A colour of an image key.
    /// </summary>
    public static class ColorKeyItem
    {
        /// <summary>
        /// The contrast ratio of two sRGB colours, (L1 + 0.05) / (L2 + 0.05) of their relative
        /// luminances, the lighter over the darker: 1 for equal colours, 21 for black on white.
        /// </summary>
        public static double ContrastRatio(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2)
        {
            double l1 = RelativeLuminance(r1, g1, b1), l2 = RelativeLuminance(r2, g2, b2);
            return (Math.Max(l1, l2) + 0.05) / (Math.Min(l1, l2) + 0.05);
        }

        private static double RelativeLuminance(byte r, byte g, byte b)
        {
            return 0.2126 * Linear(r) + 0.7152 * Linear(g) + 0.0722 * Linear(b);
        }

        private static double Linear(byte channel)
        {
            double c = channel / 255.0;
            return c <= 0.03928 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
        }
    }
}
