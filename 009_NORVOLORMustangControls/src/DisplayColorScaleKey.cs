/*
 * Draws a horizontal threshold key: a colour ramp squeezed between a lower and an upper threshold,
 * flanked by solid boxes in the below- and above-threshold colours, with the two threshold values
 * printed underneath. Every dependency property is registered with AffectsRender, so changing any
 * of them reruns OnRender. OnRender maps values in [MinimumValue, MaximumValue] linearly onto the
 * span from StartOffset to EndOffset, or to the full render width when EndOffset is NaN. The ramp
 * has one strip per whole unit of that span, and its colours come from ColorCoding.GetColorKey.
 * MeasureOverride and OnRender each build the same two label texts on their own.
 */
using System;
using System.Windows;
using System.Windows.Media;

using NORVOLOR.Mustang.EBSD.Common;
using NORVOLOR.Mustang.EBSD.DataAnalysis.Base;

namespace NORVOLOR.Mustang.Controls
{
    public class DisplayColorScaleKey : FrameworkElement
    {
        /// <summary>
        /// Whether the color scale should be inverted.
        /// </summary>
        public bool InvertedColorScale
        {
            get => (bool)GetValue(InvertedColorScaleProperty);
            set => SetValue(InvertedColorScaleProperty, value);
        }

        /// <summary>
        /// The display color scale.
        /// </summary>
        public DisplayColorScaleType DisplayColorScale
        {
            get => (DisplayColorScaleType)GetValue(DisplayColorScaleProperty);
            set => SetValue(DisplayColorScaleProperty, value);
        }

        /// <summary>
        /// The minimum value represented on the color scale.
        /// </summary>
        public double MinimumValue
        {
            get => (double)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        /// <summary>
        /// The maximum value represented on the color scale.
        /// </summary>
        public double MaximumValue
        {
            get => (double)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        public double LowerThreshold
        {
            get => (double)GetValue(LowerThresholdProperty);
            set => SetValue(LowerThresholdProperty, value);
        }

        public double UpperThreshold
        {
            get => (double)GetValue(UpperThresholdProperty);
            set => SetValue(UpperThresholdProperty, value);
        }

        public Color BelowThresholdColor
        {
            get => (Color)GetValue(BelowThresholdColorProperty);
            set => SetValue(BelowThresholdColorProperty, value);
        }

        public Color AboveThresholdColor
        {
            get => (Color)GetValue(AboveThresholdColorProperty);
            set => SetValue(AboveThresholdColorProperty, value);
        }

        public Color LabelColor
        {
            get => (Color)GetValue(LabelColorProperty);
            set => SetValue(LabelColorProperty, value);
        }

        public string LabelFormat
        {
            get => (string)GetValue(LabelFormatProperty);
            set => SetValue(LabelFormatProperty, value);
        }

        public bool ShowLabels
        {
            get => (bool)GetValue(ShowLabelsProperty);
            set => SetValue(ShowLabelsProperty, value);
        }

        public double StartOffset
        {
            get => (double)GetValue(StartingOffsetProperty);
            set => SetValue(StartingOffsetProperty, value);
        }

        /// <summary>
        /// NaN, the default, means the scale ends at the right edge of the rendered control.
        /// </summary>
        public double EndOffset
        {
            get => (double)GetValue(EndOffsetProperty);
            set => SetValue(EndOffsetProperty, value);
        }

        public static readonly DependencyProperty InvertedColorScaleProperty = DependencyProperty.Register(
             nameof(InvertedColorScale), typeof(bool), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty DisplayColorScaleProperty = DependencyProperty.Register(
            nameof(DisplayColorScale), typeof(DisplayColorScaleType), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata(DisplayColorScaleType.GreyScale, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register(
            nameof(MinimumValue), typeof(double), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register(
            nameof(MaximumValue), typeof(double), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata((double)255, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LowerThresholdProperty = DependencyProperty.Register(
            nameof(LowerThreshold), typeof(double), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty UpperThresholdProperty = DependencyProperty.Register(
            nameof(UpperThreshold), typeof(double), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata((double)255, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Both threshold colours default to fully transparent (alpha 0), so the outer boxes are
        /// invisible until a colour is set.
        /// </summary>
        public static readonly DependencyProperty BelowThresholdColorProperty = DependencyProperty.Register(
            nameof(BelowThresholdColor), typeof(Color), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata(Color.FromArgb(0, 0, 0, 0), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty AboveThresholdColorProperty = DependencyProperty.Register(
            nameof(AboveThresholdColor), typeof(Color), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata(Color.FromArgb(0, 0, 0, 0), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LabelColorProperty = DependencyProperty.Register(
            nameof(LabelColor), typeof(Color), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Numeric format string applied to both threshold labels; the default "f0" rounds to whole
        /// numbers, e.g. 127.6 is shown as 128.
        /// </summary>
        public static readonly DependencyProperty LabelFormatProperty = DependencyProperty.Register(
            nameof(LabelFormat), typeof(string), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata("f0", FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ShowLabelsProperty = DependencyProperty.Register(
            nameof(ShowLabels), typeof(bool), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The field is named StartingOffsetProperty while the registered name comes from the
        /// StartOffset wrapper through nameof.
        /// </summary>
        public static readonly DependencyProperty StartingOffsetProperty = DependencyProperty.Register(
            nameof(StartOffset), typeof(double), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The offset where the color scale should end.
        /// </summary>
        public static readonly DependencyProperty EndOffsetProperty = DependencyProperty.Register(
            nameof(EndOffset), typeof(double), typeof(DisplayColorScaleKey), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Asks for 10 units plus room for both threshold labels, laid side by side for the width
        /// and stacked for the height. It uses the same fixed 12-unit Segoe UI text that OnRender
        /// draws, and availableSize is not consulted.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            double height = 10.0d;
            double width = 10.0d;

            if (ShowLabels)
            {
                var brush = new SolidColorBrush(LabelColor);
                brush.Freeze();

                // The number is formatted with the current culture, while the text layout culture
                // is invariant; pixels-per-dip is fixed at 1.0.
                var lowerText = new FormattedText(LowerThreshold.ToString(LabelFormat, System.Globalization.CultureInfo.CurrentCulture), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12.0d, brush, 1.0d);
                var upperText = new FormattedText(UpperThreshold.ToString(LabelFormat, System.Globalization.CultureInfo.CurrentCulture), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12.0d, brush, 1.0d);

                width += lowerText.Width + upperText.Width;
                height += lowerText.Height + upperText.Height;
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Draws nothing unless the settings form a consistent layout: both thresholds inside
        /// [MinimumValue, MaximumValue] with lower not above upper, a non-empty value range, a
        /// render height above 8, and a render width that reaches both offsets.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (LowerThreshold < MinimumValue || LowerThreshold > MaximumValue)
            {
                return;
            }

            if (UpperThreshold < MinimumValue || UpperThreshold > MaximumValue)
            {
                return;
            }

            // The ramp runs from the lower to the upper threshold, so they must not be reversed.
            if (LowerThreshold > UpperThreshold)
            {
                return;
            }

            // An equal minimum and maximum would make the value range zero and the units-per-value
            // ratio below infinite.
            if (MinimumValue == MaximumValue)
            {
                return;
            }

            // Boxes are half the height minus 4 tall, so a height of 8 or less would give a box
            // height of zero or less.
            if (this.RenderSize.Height <= 8.0d)
            {
                return;
            }

            if (this.RenderSize.Width < StartOffset)
            {
                return;
            }

            if (!double.IsNaN(EndOffset) && (this.RenderSize.Width < EndOffset))
            {
                return;
            }

            double endOffset = double.IsNaN(EndOffset) ? this.RenderSize.Width : EndOffset;

            var scaleWidth = endOffset - StartOffset;
            
            var scaleSectionWidth = 0;

            try
            {
                // The strip count is the span truncated to whole units, e.g. a span of 200.7 gives
                // 200 strips; the catch returns without drawing if the conversion throws.
                scaleSectionWidth = (int)scaleWidth;
            }
            catch(OverflowException)
            {
                return;
            }

            Color[] sectionColors = new Color[scaleSectionWidth];

            // The array length sets how many colours are requested; the scale type and inversion
            // flag are passed through unchanged.
            ColorCoding.GetColorKey(sectionColors, DisplayColorScale, InvertedColorScale);

            // Units per value. Example: Minimum 0, Maximum 255, thresholds 50 and 200, StartOffset
            // 0 and a width of 255 give ratio 1, lowerWidth 50, upperOffset 200 and an
            // above-threshold box 55 wide.
            var ratio = scaleWidth / (MaximumValue - MinimumValue);

            // lowerWidth is a width measured from StartOffset, while upperOffset is an absolute x
            // position.
            var lowerWidth = (LowerThreshold - MinimumValue) * ratio;
            var upperOffset = StartOffset + (UpperThreshold - MinimumValue) * ratio;

            var boxHeight = (this.RenderSize.Height / 2.0d) - 4.0d;

            // Boxes start 2 units down; the labels start at boxHeight + 4, which is 2 units below
            // the bottom edge of the boxes.
            Rect belowThresholdRectangle = new Rect(StartOffset, 2, lowerWidth, boxHeight);
            DrawScaleRect(drawingContext, belowThresholdRectangle, BelowThresholdColor);

            var aboveThresholdWidth = endOffset - upperOffset;

            // The width is zero when the upper threshold equals MaximumValue, and the box is then
            // skipped.
            if (aboveThresholdWidth > 0)
            {
                Rect aboveThresholdRectangle = new Rect(upperOffset, 2, aboveThresholdWidth, boxHeight);
                DrawScaleRect(drawingContext, aboveThresholdRectangle, AboveThresholdColor);
            }

            // Every colour strip gets the same fractional width so the strips together fill
            // exactly the span between the thresholds. In the example above, 150 units shared by
            // 255 strips gives about 0.588 each, so the whole ramp is compressed into the
            // threshold interval.
            var width = (upperOffset - (StartOffset + lowerWidth)) / scaleSectionWidth;

            // NaN occurs, for instance, when there are zero strips and the two thresholds
            // coincide, giving 0 / 0.
            if (double.IsNaN(width))
            {
                return;
            }

            var offset = StartOffset + lowerWidth;

            for (int i = 0; i < scaleSectionWidth; i++)
            {
                Rect rangeRectangle = new Rect(offset, 2, width, boxHeight);
                DrawScaleRect(drawingContext, rangeRectangle, sectionColors[i]);
                offset += width;
            }

            if (ShowLabels)
            {
                var brush = new SolidColorBrush(LabelColor);
                brush.Freeze();

                var lowerText = new FormattedText(LowerThreshold.ToString(LabelFormat, System.Globalization.CultureInfo.CurrentCulture), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12.0d, brush, 1.0d);
                var upperText = new FormattedText(UpperThreshold.ToString(LabelFormat, System.Globalization.CultureInfo.CurrentCulture), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12.0d, brush, 1.0d);

                // The lower label is left-aligned 1 unit right of the lower threshold position.
                // The upper label is right-aligned so it ends 1 unit left of the upper threshold
                // position, which keeps both labels over the ramp region.
                var textOffset = StartOffset + lowerWidth + 1;

                drawingContext.DrawText(lowerText, new Point(textOffset, boxHeight + 4));

                textOffset = upperOffset - upperText.Width - 1;

                drawingContext.DrawText(upperText, new Point(textOffset, boxHeight + 4));
            }
        }

        /// <summary>
        /// Fills and outlines the rectangle in the same colour. The 1-unit pen is centred on the
        /// edge, so each rectangle spreads half a unit past its bounds and neighbouring strips
        /// overlap slightly. Freezing makes the brush and pen unmodifiable, which lets WPF render
        /// them more cheaply.
        /// </summary>
        private static void DrawScaleRect(DrawingContext drawingContext, Rect scaleRect, Color rectColor)
        {
            var brush = new SolidColorBrush(rectColor);
            brush.Freeze();
            var outlinePen = new Pen(brush, 1.0d);
            outlinePen.Freeze();
            drawingContext.DrawRectangle(brush, outlinePen, scaleRect);
        }
    }
}
