/*
 * Draws a labelled horizontal scale bar for an image shown through ImageTransform. OnRender fills
 * the background and, when Widthmm is positive, asks CalcScaleBarLength for a round length in
 * metres. It converts that length back to image units and then to pixels through GetPixelForValue.
 * It positions the bar under ImageBounds or at the left edge, and draws two end ticks with the
 * formatted length centred on the bar. MeasureOverride reserves enough height for the bar and its
 * label.
 */
using NORVOLOR.Mustang.Controls.Utilities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls
{
    public class ScaleBar : FrameworkElement
    {
        /// <summary>
        /// Only Background gets its own AffectsRender metadata; the other TextElement properties
        /// below keep the metadata TextElement registered.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = TextElement.BackgroundProperty.AddOwner(
            typeof(ScaleBar),
            new FrameworkPropertyMetadata((Brush)null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ForegroundProperty = TextElement.ForegroundProperty.AddOwner(typeof(ScaleBar));

        public static readonly DependencyProperty FontFamilyProperty = TextElement.FontFamilyProperty.AddOwner(typeof(ScaleBar));

        public static readonly DependencyProperty FontSizeProperty = TextElement.FontSizeProperty.AddOwner(typeof(ScaleBar));

        public static readonly DependencyProperty FontStretchProperty = TextElement.FontStretchProperty.AddOwner(typeof(ScaleBar));

        public static readonly DependencyProperty FontStyleProperty = TextElement.FontStyleProperty.AddOwner(typeof(ScaleBar));

        public static readonly DependencyProperty FontWeightProperty = TextElement.FontWeightProperty.AddOwner(typeof(ScaleBar));

        /// <summary>
        /// Maps image coordinates to control pixels; the identity default gives one pixel per image
        /// unit.
        /// </summary>
        public static readonly DependencyProperty ImageTransformProperty =
            DependencyProperty.Register("ImageTransform", typeof(Transform), typeof(ScaleBar), new FrameworkPropertyMetadata(Transform.Identity,
                FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Extent of the image in image coordinates; Rect.Empty makes CalcScaleBarLength fall back
        /// to ActualWidth and OnRender anchor at the left.
        /// </summary>
        public static readonly DependencyProperty ImageBoundsProperty =
            DependencyProperty.Register("ImageBounds", typeof(Rect), typeof(ScaleBar), new FrameworkPropertyMetadata(Rect.Empty,
                FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// Real-world size of one image unit in thousandths of a metre, as CalcScaleBarLength
        /// divides by 1000 to get metres; the default 0 hides the bar.
        /// </summary>
        public static readonly DependencyProperty WidthmmProperty =
            DependencyProperty.Register("Widthmm", typeof(double), typeof(ScaleBar), new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// When false, the bar starts at the transformed image's left edge, clamped to at least 0.
        /// </summary>
        public static readonly DependencyProperty AnchorScalebarToLeftProperty =
            DependencyProperty.Register("AnchorScalebarToLeft", typeof(bool), typeof(ScaleBar), new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        [Localizability(LocalizationCategory.Font)]
        public FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        [Localizability(LocalizationCategory.None)]
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public FontStretch FontStretch
        {
            get { return (FontStretch)GetValue(FontStretchProperty); }
            set { SetValue(FontStretchProperty, value); }
        }

        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        public Transform ImageTransform
        {
            get { return (Transform)GetValue(ImageTransformProperty); }
            set { SetValue(ImageTransformProperty, value); }
        }

        public Rect ImageBounds
        {
            get { return (Rect)GetValue(ImageBoundsProperty); }
            set { SetValue(ImageBoundsProperty, value); }
        }

        public double Widthmm
        {
            get { return (double)GetValue(WidthmmProperty); }
            set { SetValue(WidthmmProperty, value); }
        }
        public bool AnchorScalebarToLeft
        {
            get { return (bool)GetValue(AnchorScalebarToLeftProperty); }
            set { SetValue(AnchorScalebarToLeftProperty, value); }
        }

        private Typeface GetTypeFace()
        {
            return new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
        }
        private FormattedText GetFormattedText(String text)
        {
            return new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection,
               GetTypeFace(), FontSize, Foreground, 1.0);
        }
        private Pen GetScalebarPen()
        {
            // Line thickness is a tenth of the text line height, so the bar scales with FontSize.
            return new Pen(Foreground, GetFormattedText("8").Height / 10);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(0.0, 0.0, ActualWidth, ActualHeight));
            // The background is drawn first so the control is still filled when no bar is shown.
            if (Widthmm <= 0) { return; }
            double length = CalcScaleBarLength();
            FormattedText formattedScaleBarText = GetFormattedText(SIUnit.Metre.Format(length, System.Globalization.CultureInfo.CurrentCulture));
            // The bar sits 20% of a text line below the top, and ticks hang 40% of a line below
            // it.
            double scaleBarVerPos = formattedScaleBarText.Height * 0.2;
            Rect imageRect = ImageBounds;
            if (imageRect.IsEmpty) { imageRect = new Rect(0, 0, 1, 0); }
            double horScaleBarOffset = 0;
            if (!AnchorScalebarToLeft)
            {
                horScaleBarOffset = ImageTransform.TransformBounds(imageRect).Left;
                if (horScaleBarOffset < 0) { horScaleBarOffset = 0; }
            }
            // Keeps a 5-pixel margin from the anchor point.
            horScaleBarOffset += 5;
            // Turns metres back into image units and then pixels; e.g. length 2 m with Widthmm 500
            // gives 4 units, which is 40 pixels at a scale of 10.
            length = GetPixelForValue((length / Widthmm) * 1000);
            // Shifts the bar left so its right end stays 5 pixels inside the control; a bar wider
            // than the control gives a negative offset.
            if (length + horScaleBarOffset > ActualWidth) horScaleBarOffset = ActualWidth - length - 5;
            Point p1 = new Point(GetPixelForValue(0) + horScaleBarOffset, scaleBarVerPos);
            Point p2 = new Point(length + horScaleBarOffset, scaleBarVerPos);
            Vector vertOffset = new Vector(0, formattedScaleBarText.Height * 0.4);
            drawingContext.DrawLine(GetScalebarPen(), p1 + vertOffset, p1);
            drawingContext.DrawLine(GetScalebarPen(), p1, p2);
            drawingContext.DrawLine(GetScalebarPen(), p2, p2 + vertOffset);
            // The label is centred on the bar's midpoint, with its top on the bar line.
            Vector textOff = Vector.Add((Vector)p1, (Vector)p2);
            textOff = Vector.Divide(textOff, 2.0);
            textOff.X -= formattedScaleBarText.Width * 0.5;
            drawingContext.DrawText(formattedScaleBarText, (Point)textOff);
        }

        private double GetPixelForValue(double value)
        {
            // Width of the transformed rect: for scale plus translation, translation cancels, e.g.
            // value 4 under ScaleX 10 gives 40.
            return ImageTransform.TransformBounds(new Rect(0.0, 0.0, value, 0.0)).Width;
        }
        /// <summary>
        /// Starting from 0.4 units, doubles until the bar spans at least a fifth of maxWidth, then
        /// halves while it exceeds four fifths, so it ends between those limits.
        /// </summary>
        private double CalcScaleBarLength()
        {
            double maxWidth;
            if (!ImageBounds.IsEmpty)
            {
                maxWidth = ImageTransform.TransformBounds(ImageBounds).Width;
                if (maxWidth > ActualWidth) { maxWidth = ActualWidth; }
            }
            else { maxWidth = ActualWidth; }
            double val = 0.4;
            double a = GetPixelForValue(val);
            while (a < maxWidth / 5)
            {
                val *= 2;
                a = GetPixelForValue(val);
            }
            while (a > maxWidth * 4 / 5)
            {
                val /= 2;
                a = GetPixelForValue(val);
            }

            double length = ((Widthmm * val) / 1000);


            // Splits log10 into an exponent and a mantissa in [1,10), then rounds the mantissa
            // down to 1, 2.5 or 5; e.g. 37 m gives exponent 1 and mantissa 3.7, which rounds to
            // 2.5 for a 25 m bar that is never longer than the computed length.
            double tmp = Math.Log10(Math.Abs(length));
            double integral = Math.Floor(tmp);
            double remain = Math.Pow(10, tmp - integral);

            double sclbarval = 0;
            if (remain < 2.5)
            {
                sclbarval = 1;
            }
            else if (remain < 5)
            {
                sclbarval = 2.5;
            }
            else if (remain < 10)
            {
                sclbarval = 5;
            }
            else
            {
                sclbarval = 10;
            }
            sclbarval *= Math.Pow(10, integral);

            return sclbarval;
        }
        protected override Size MeasureOverride(Size availableSize)
        {
            // 1.3 text lines fit the bar's 0.2-line offset plus a full-height label below it, with
            // a little spare.
            Size size = base.MeasureOverride(availableSize);
            FormattedText formattedScaleBarText = GetFormattedText("80");
            return new Size(size.Width, Math.Max(formattedScaleBarText.Height * 1.3, size.Height));
        }
    }
}
