/*
 * Draws a stack of horizontal bars. Each entry of SpectrumList that has a brush gets one row, and
 * each bar's length comes from the matching entry in Values, measured against MaximumValue. Rows
 * fill top-down in list order and skip entries without a brush. Where Sigmas has a matching entry,
 * a short vertical mark is drawn inside the row. The mark is white or black, whichever contrasts
 * more with the bar color. Every property is registered with AffectsRender, so assigning any of
 * them schedules OnRender again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.MiniQuant
{
    public class FractionBar : FrameworkElement
    {
        /// <summary>
        /// Bars are scaled to value / MaximumValue of ActualWidth, and sigma marks are positioned
        /// the same way; the default is 100.
        /// </summary>
        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register(
            nameof(MaximumValue),
            typeof(double),
            typeof(FractionBar),
            new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double MaximumValue
        {
            get => (double)this.GetValue(MaximumValueProperty);
            set => this.SetValue(MaximumValueProperty, value);
        }

        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(
            nameof(Values),
            typeof(List<double>),
            typeof(FractionBar),
            new FrameworkPropertyMetadata(new List<double>(), FrameworkPropertyMetadataOptions.AffectsRender));

        public IList<double> Values
        {
            get => this.GetValue(ValuesProperty) as List<double>;
            set => this.SetValue(ValuesProperty, value);
        }

        public static readonly DependencyProperty SigmasProperty = DependencyProperty.Register(
            nameof(Sigmas),
            typeof(List<double>),
            typeof(FractionBar),
            new FrameworkPropertyMetadata(new List<double>(), FrameworkPropertyMetadataOptions.AffectsRender));

        public IList<double> Sigmas
        {
            get => this.GetValue(SigmasProperty) as List<double>;
            set => this.SetValue(SigmasProperty, value);
        }

        public static readonly DependencyProperty SpectrumListProperty = DependencyProperty.Register(
            nameof(SpectrumList),
            typeof(MiniQuantSpectrumCollection),
            typeof(FractionBar),
            new FrameworkPropertyMetadata(MiniQuantSpectrumCollection.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        public MiniQuantSpectrumCollection SpectrumList
        {
            get => (MiniQuantSpectrumCollection)this.GetValue(SpectrumListProperty);
            set => this.SetValue(SpectrumListProperty, value);
        }

        /// <summary>
        /// Values, SpectrumList and Sigmas are read by the same index i, so entry i of each
        /// describes the same row.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Values == null || Values.Count == 0)
            {
                return;
            }

            // Stopping here when SpectrumList is shorter than Values keeps SpectrumList[i] in
            // range in the loop below.
            if (SpectrumList == null || SpectrumList.Count < Values.Count)
            {
                return;
            }

            // The row count includes brushed entries past Values.Count, which take a row slot but
            // get no bar, so the lowest rows can stay blank.
            var allOpen = SpectrumList
                .Where(n => n.Brush != null)
                .Count();

            if (allOpen == 0)
            {
                return;
            }

            // Example: an ActualHeight of 90 with three brushed entries gives rows 30 high, and
            // sigmaOffset spans exactly one row.
            double height = this.ActualHeight / allOpen;
            var sigmaOffset = new Vector(0, height);

            // drawing counts the rows already used, so unbrushed entries leave no gaps while i
            // keeps walking every list.
            var drawing = 0;
            for (var i = 0; i < Values.Count; ++i)
            {
                if (SpectrumList[i].Brush != null)
                {
                    var brush = SpectrumList[i].Brush;
                    // Negative values are clamped to zero width, because a Rect cannot have a
                    // negative size.
                    var value = Values[i] < 0 ? 0 : Values[i];
                    // Example: value 50, MaximumValue 100 and ActualWidth 200 give a bar 100 wide,
                    // starting at the left edge of its row.
                    var rect = new Rect(new Point(0, drawing * height), new Size(value / MaximumValue * this.ActualWidth, height));
                    drawingContext.DrawRectangle(brush, null, rect);

                    if (Sigmas != null && Sigmas.Count > i)
                    {
                        var sigmaPen = new Pen(SigmaBrush(BrushToColor(brush), value, Sigmas[i]), 1.5);
                        // The mark sits at the sigma's own x position, independent of where the
                        // bar ends, and runs from the top to the bottom of the row.
                        var line = new Point(Sigmas[i] / MaximumValue * this.ActualWidth, drawing * height);
                        drawingContext.DrawLine(sigmaPen, line, line + sigmaOffset);
                    }

                    drawing++;
                }
            }
        }

        /// <summary>
        /// Reduces a brush to one color for the contrast test. Solid brushes give their color,
        /// linear and radial gradients give their first stop, and any other brush falls back to
        /// black.
        /// </summary>
        private static Color BrushToColor(Brush brush)
        {
            var solidColorBrush = brush as SolidColorBrush;
            if (solidColorBrush != null)
            {
                return solidColorBrush.Color;
            }

            var linearGradientBrush = brush as LinearGradientBrush;
            if (linearGradientBrush != null)
            {
                return linearGradientBrush.GradientStops[0].Color;
            }

            var radialGradientBrush = brush as RadialGradientBrush;
            if (radialGradientBrush != null)
            {
                return radialGradientBrush.GradientStops[0].Color;
            }

            return Colors.Black;
        }

        /// <summary>
        /// When the value is below sigma, the mark lies past the bar's end over the background, so
        /// it is always black. Otherwise it lies on the bar and takes whichever of white or black
        /// contrasts more with the bar color.
        /// </summary>
        private static Brush SigmaBrush(Color color, double value, double sigma)
        {
            if (value < sigma)
            {
                return Brushes.Black;
            }

            // Example: pure red has luminance 0.2126, giving about 4.0 against white and 5.25
            // against black, so a black mark is chosen.
            var whiteContrastRatio = ContrastRatio(color.R, color.G, color.B, 255, 255, 255);
            var blackContrastRatio = ContrastRatio(color.R, color.G, color.B, 0, 0, 0);

            if (whiteContrastRatio > blackContrastRatio)
            {
                return Brushes.White;
            }

            return Brushes.Black;
        }

        /// <summary>
        /// Linearizes each channel with a 2.2 power and weights the channels into a luminance. It
        /// returns the lighter luminance over the darker, with 0.05 added to both, so the argument
        /// order doesn't matter. The result runs from 1 for equal colors to 21 for white against
        /// black.
        /// </summary>
        private static double ContrastRatio(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2)
        {
            var rLinearBackground = System.Math.Pow(r1 / 255.0, 2.2);
            var gLinearBackground = System.Math.Pow(g1 / 255.0, 2.2);
            var bLinearBackground = System.Math.Pow(b1 / 255.0, 2.2);

            var rLinearForeground = System.Math.Pow(r2 / 255.0, 2.2);
            var gLinearForeground = System.Math.Pow(g2 / 255.0, 2.2);
            var bLinearForeground = System.Math.Pow(b2 / 255.0, 2.2);

            var luminanceBackground = 0.2126 * rLinearBackground + 0.7152 * gLinearBackground + 0.0722 * bLinearBackground;
            var luminanceForeground = 0.2126 * rLinearForeground + 0.7152 * gLinearForeground + 0.0722 * bLinearForeground;
            var lighterLum = luminanceBackground > luminanceForeground ? luminanceBackground : luminanceForeground;
            var darkerLum = luminanceBackground > luminanceForeground ? luminanceForeground : luminanceBackground;

            return (lighterLum + 0.05) / (darkerLum + 0.05);
        }
    }
}
