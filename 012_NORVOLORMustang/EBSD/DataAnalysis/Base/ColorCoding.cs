using System;
using System.Windows.Media;
using NORVOLOR.Mustang.EBSD.Common;

namespace NORVOLOR.Mustang.EBSD.DataAnalysis.Base
{
    /// <summary>
    /// Colour scales for values between a minimum and a maximum.
    /// </summary>
    public static class ColorCoding
    {
        private const int BandCount = 10;

        /// <summary>
        /// The colour of a value on a scale from minimum to maximum (values outside are clamped;
        /// an empty range gives the low end). Inverted, the scale runs from high to low.
        /// </summary>
        public static Color GetColorFromScale(double value, double minimum, double maximum, DisplayColorScaleType scaleType, bool inverted)
        {
            double fraction = maximum > minimum ? (value - minimum) / (maximum - minimum) : 0.0;
            fraction = Math.Max(0.0, Math.Min(1.0, fraction));
            return GetColor(inverted ? 1.0 - fraction : fraction, scaleType);
        }

        /// <summary>
        /// Fills the array with the scale from its low end (index 0) to its high end, or from the
        /// high end down when inverted.
        /// </summary>
        public static void GetColorKey(Color[] colors, DisplayColorScaleType scaleType, bool inverted)
        {
            int last = colors.Length - 1;
            for (int i = 0; i <= last; i++)
            {
                double fraction = last > 0 ? (double)i / last : 0.0;
                colors[i] = GetColor(inverted ? 1.0 - fraction : fraction, scaleType);
            }
        }

        private static Color GetColor(double fraction, DisplayColorScaleType scaleType)
        {
            switch (scaleType)
            {
                case DisplayColorScaleType.GreyScale:
                    byte grey = (byte)Math.Round(fraction * 255.0);
                    return Color.FromRgb(grey, grey, grey);
                case DisplayColorScaleType.HSLBands:
                    // The band's own colour is that of its middle: 10 bands from blue to red.
                    int band = Math.Min(BandCount - 1, (int)(fraction * BandCount));
                    return FromHue(240.0 * (1.0 - (band + 0.5) / BandCount));
                default:
                    return FromHue(240.0 * (1.0 - fraction));
            }
        }

        /// <summary>The fully saturated, full-brightness colour of a hue in degrees (0 red, 120 green, 240 blue).</summary>
        private static Color FromHue(double hue)
        {
            double h = hue / 60.0;
            int sector = (int)Math.Floor(h) % 6;
            double f = h - Math.Floor(h);
            byte up = (byte)Math.Round(255.0 * f);
            byte down = (byte)Math.Round(255.0 * (1.0 - f));
            switch (sector)
            {
                case 0: return Color.FromRgb(255, up, 0);
                case 1: return Color.FromRgb(down, 255, 0);
                case 2: return Color.FromRgb(0, 255, up);
                case 3: return Color.FromRgb(0, down, 255);
                case 4: return Color.FromRgb(up, 0, 255);
                default: return Color.FromRgb(255, 0, down);
            }
        }
    }
}
