/*
 * Draws a vertical key for a pole figure set: the set's MaximumMUD value at the top, 40 colour
 * bands below it, and MinimumMUD at the bottom, all in the control's own font properties and
 * LabelColor. While loaded, the control listens to the set's PropertyChanged and redraws when
 * either MUD value changes. The handler is attached when a set is assigned or the control loads,
 * and detached when the set is replaced or the control unloads. MeasureOverride sizes the control
 * to the wider label and to the label margins plus one unit per band.
 */
using NORVOLOR.Mustang.EBSD.Common;
using NORVOLOR.Mustang.EBSD.DataAnalysis.Base;
using NORVOLOR.Mustang.EBSD.DataAnalysis.PoleFigure;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls
{
    public class PoleFigureContourKey : FrameworkElement
    {
        /// <summary>
        /// Loaded and Unloaded drive the subscription, so an unloaded control is no longer
        /// referenced by the set's event, and a reloaded control resumes listening to the same set.
        /// </summary>
        public PoleFigureContourKey()
        {
            Unloaded += PoleFigureContourKeyUnloaded;
            Loaded += PoleFigureContourKeyLoaded;
        }

        private void PoleFigureContourKeyLoaded(object sender, RoutedEventArgs e)
        {
            IPoleFigureSet poleFigureSet = PoleFigureSet;
            if (poleFigureSet is not null)
            {
                SubscribePoleFigureSetEvents(poleFigureSet);
            }
        }

        private void PoleFigureContourKeyUnloaded(object sender, RoutedEventArgs e)
        {
            IPoleFigureSet poleFigureSet = PoleFigureSet;
            if (poleFigureSet is not null)
            {
                UnSubscribePoleFigureSetEvents(poleFigureSet);
            }
        }

        private void PoleFigureSet_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two MUD values feed into what is drawn, so other property changes are
            // ignored.
            if (e.PropertyName == nameof(IPoleFigureSet.MinimumMUD) || e.PropertyName== nameof(IPoleFigureSet.MaximumMUD))
            {
                // BeginInvoke queues the invalidation on the control's dispatcher, so it runs
                // asynchronously on that thread even when the event is raised elsewhere.
                this.Dispatcher.BeginInvoke(new Action(() => InvalidateVisual()));
            }
        }

        private void SubscribePoleFigureSetEvents(IPoleFigureSet poleFigureSet)
        {
            if (poleFigureSet is not null)
            {
                // Removing before adding keeps at most one handler. A set assigned before loading
                // is subscribed by the property callback and then again by Loaded, and without the
                // removal the handler would run twice.
                poleFigureSet.PropertyChanged -= PoleFigureSet_PropertyChanged;
                poleFigureSet.PropertyChanged += PoleFigureSet_PropertyChanged;
            }
        }

        private void UnSubscribePoleFigureSetEvents(IPoleFigureSet poleFigureSet)
        {
            if (poleFigureSet is not null)
            {
                poleFigureSet.PropertyChanged -= PoleFigureSet_PropertyChanged;
            }
        }

        /// <summary>
        /// Property-changed callback from the metadata; it moves the subscription from the old set
        /// to the new one, and a null on either side is ignored by the helpers.
        /// </summary>
        private static void OnPoleFigureSetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PoleFigureContourKey poleFigureContourKey)
            {
                poleFigureContourKey.OnPoleFigureSetChanged(e);
            }
        }

        private void OnPoleFigureSetChanged(DependencyPropertyChangedEventArgs e)
        {
            IPoleFigureSet oldValue = e.OldValue as IPoleFigureSet;
            IPoleFigureSet newValue = e.NewValue as IPoleFigureSet;

            UnSubscribePoleFigureSetEvents(oldValue);
            SubscribePoleFigureSetEvents(newValue);
        }

        public IPoleFigureSet PoleFigureSet
        {
            get => (IPoleFigureSet)GetValue(PoleFigureSetProperty);
            set => SetValue(PoleFigureSetProperty, value);
        }

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public Color LabelColor
        {
            get => (Color)GetValue(LabelColorProperty);
            set => SetValue(LabelColorProperty, value);
        }

        [Localizability(LocalizationCategory.Font)]
        public FontFamily FontFamily
        {
            get => (FontFamily)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        [Localizability(LocalizationCategory.None)]
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public FontStretch FontStretch
        {
            get => (FontStretch)GetValue(FontStretchProperty);
            set => SetValue(FontStretchProperty, value);
        }

        public FontStyle FontStyle
        {
            get => (FontStyle)GetValue(FontStyleProperty);
            set => SetValue(FontStyleProperty, value);
        }

        public FontWeight FontWeight
        {
            get => (FontWeight)GetValue(FontWeightProperty);
            set => SetValue(FontWeightProperty, value);
        }

        public static readonly DependencyProperty PoleFigureSetProperty = DependencyProperty.Register(
           nameof(PoleFigureSet), typeof(IPoleFigureSet), typeof(PoleFigureContourKey), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnPoleFigureSetChanged));

        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register(
            nameof(BackgroundColor), typeof(Color), typeof(PoleFigureContourKey), new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LabelColorProperty = DependencyProperty.Register(
            nameof(LabelColor), typeof(Color), typeof(PoleFigureContourKey), new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The font properties reuse TextElement's properties through AddOwner, with defaults of
        /// Segoe UI at 14 units and normal stretch, style and weight.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty = TextElement.FontFamilyProperty.AddOwner(
            typeof(PoleFigureContourKey), new FrameworkPropertyMetadata(new FontFamily(@"Segoe UI"), FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty FontSizeProperty = TextElement.FontSizeProperty.AddOwner(
            typeof(PoleFigureContourKey), new FrameworkPropertyMetadata((double)14, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty FontStretchProperty = TextElement.FontStretchProperty.AddOwner(
            typeof(PoleFigureContourKey), new FrameworkPropertyMetadata(FontStretches.Normal, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty FontStyleProperty = TextElement.FontStyleProperty.AddOwner(
            typeof(PoleFigureContourKey), new FrameworkPropertyMetadata(FontStyles.Normal, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty FontWeightProperty = TextElement.FontWeightProperty.AddOwner(
            typeof(PoleFigureContourKey), new FrameworkPropertyMetadata(FontWeights.Normal, FrameworkPropertyMetadataOptions.AffectsRender));

        protected override void OnRender(DrawingContext drawingContext)
        {
            IPoleFigureSet poleFigureSet = PoleFigureSet;
            if (poleFigureSet is not null)
            {
                var maximumMUDText = GetFormattedText(poleFigureSet.MaximumMUD.ToString(@"f2", System.Globalization.CultureInfo.CurrentCulture));

                if (maximumMUDText is not null)
                {
                    drawingContext.DrawText(maximumMUDText, new Point(0.0, 0.0));
                }

                var sectionCount = 40;

                var sectionColors = new Color[sectionCount];

                // Band i gets colour i, so the first colour lies at the top next to the maximum
                // label and the last at the bottom.
                ColorCoding.GetColorKey(sectionColors, DisplayColorScaleType.Color, true);

                // Bands fill the height left after reserving 2 × FontSize at the top and bottom.
                // For example, a height of 200 at FontSize 14 gives (200 − 56) / 40 = 3.6 units
                // per band, running from y 28 to 172. The clamp prevents a negative band height
                // when the control is too short.
                double sectionHeight = Math.Max(0.0d, (RenderSize.Height - 4.0d * FontSize) / sectionCount);
                double sectionOffset = 2.0d * FontSize;

                for (int i = 0; i < sectionCount; i++)
                {
                    Brush brush = new SolidColorBrush(sectionColors[i]);
                    Pen pen = new Pen(brush, 1.0d);
                    drawingContext.DrawRectangle(brush, pen, new Rect(0, sectionOffset, RenderSize.Width, sectionHeight));
                    sectionOffset += sectionHeight;
                }

                maximumMUDText = GetFormattedText(poleFigureSet.MinimumMUD.ToString(@"f2", System.Globalization.CultureInfo.CurrentCulture));

                if (maximumMUDText is not null)
                {
                    // The variable now holds the minimum label, which is bottom-aligned by
                    // subtracting its own height from the render height.
                    drawingContext.DrawText(maximumMUDText, new Point(0.0, RenderSize.Height - maximumMUDText.Height));
                }
            }
        }

        /// <summary>
        /// Starts from the base measurement and only grows it: the width becomes the wider label if
        /// that exceeds the base width, and the height becomes the reserved space if that exceeds
        /// the base height. With FontSize 14 the requested height is 4 × 14 + 40 = 96.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size minimumSize = base.MeasureOverride(availableSize);

            double width = minimumSize.Width;
            double height = minimumSize.Height;

            IPoleFigureSet poleFigureSet = PoleFigureSet;
            if (poleFigureSet is not null)
            {
                var maximumMUDText = GetFormattedText(poleFigureSet.MaximumMUD.ToString(@"f2", System.Globalization.CultureInfo.CurrentCulture));

                if (maximumMUDText is not null)
                {
                    if (maximumMUDText.Width > minimumSize.Width)
                    {
                        width = maximumMUDText.Width;
                    }
                }

                var minimumMUDText = GetFormattedText(poleFigureSet.MinimumMUD.ToString(@"f2", System.Globalization.CultureInfo.CurrentCulture));

                if (minimumMUDText is not null)
                {
                    if (minimumMUDText.Width > width)
                    {
                        width = minimumMUDText.Width;
                    }

                    // Reserves the two label margins of 2 × FontSize each plus one pixel for each of the 40 bands.
                    var spaceNeeded = (4.0d * FontSize) + 40;

                    if (spaceNeeded > minimumSize.Height)
                    {
                        height = spaceNeeded;
                    }
                }
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Returns null for null, empty or whitespace text, which callers check before drawing or
        /// measuring. The typeface combines the four font properties, the brush uses LabelColor,
        /// and pixels-per-dip is fixed at 1.0.
        /// </summary>
        private FormattedText GetFormattedText(string requiredText)
        {
            if (string.IsNullOrWhiteSpace(requiredText))
            {
                return null;
            }

            return new FormattedText(requiredText,
            System.Globalization.CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight, new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, new SolidColorBrush(LabelColor), 1.0d);
        }
    }
}
