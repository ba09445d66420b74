/*
 * Draws a histogram of unsigned counts as a filled outline over a background, and lets the mouse
 * wheel rescale its height. A change to the counts, scale, log mode, fill or stroke triggers a new
 * render, which rebuilds the outline from the current size and values. At scale 1 the largest
 * count reaches the top of the control. That peak is written to MaxValue each time the outline is
 * built.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System;

namespace NORVOLOR.Mustang.Controls.BrightnessContrastDialog
{
    public class Histogram : System.Windows.Controls.Control
    {
        /// <summary>
        /// The registered name is "HistogramValue", matching the CLR property rather than this
        /// field's name.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "HistogramValue", typeof(IList<UInt32>), typeof(Histogram), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            "Scale", typeof(double), typeof(Histogram), new FrameworkPropertyMetadata(1.00, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(double), typeof(Histogram), new FrameworkPropertyMetadata(1.00, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LogNotLinProperty = DependencyProperty.Register(
            "LogNotLin", typeof(bool), typeof(Histogram), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            "Fill", typeof(Brush), typeof(Histogram), new FrameworkPropertyMetadata(Brushes.SteelBlue, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The default comes from CreateDefaultStroke, so one frozen pen serves every instance that
        /// sets no pen of its own.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke", typeof(Pen), typeof(Histogram), new FrameworkPropertyMetadata(CreateDefaultStroke(), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the histogram values.
        /// </summary>
        public IList<UInt32> HistogramValue
        {
            get { return (IList<UInt32>)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the histogram scale. 
        /// </summary>
        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        /// <summary>
        /// Gets or set the max value of the X axis
        /// </summary>
        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// When true, heights follow log10(1 + count / peak * Scale) instead of the plain ratio.
        /// </summary>
        public bool LogNotLin
        {
            get => (bool)GetValue(LogNotLinProperty);
            set => SetValue(LogNotLinProperty, value);
        }

        /// <summary>
        /// Gets or sets the fill brush.
        /// </summary>
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        private static Pen CreateDefaultStroke()
        {
            Pen p = new Pen(Brushes.Navy, 1.0);
            p.Freeze();
            return p;
        }

        /// <summary>
        /// Gets or sets the stroke pen.
        /// </summary>
        public Pen Stroke
        {
            get { return (Pen)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Histogram"/> class.
        /// </summary>
        public Histogram()
        {
            this.Cursor = Cursors.Histogram;
            this.ToolTip = NORVOLOR.Mustang.Controls.Properties.Resources.HistogramToolTip;
        }
        #region Rendering mechanism
        /// <summary>
        /// Clipping is switched on by default for this control, and the default background is light
        /// cyan.
        /// </summary>
        static Histogram()
        {
            ClipToBoundsProperty.OverrideMetadata(typeof(Histogram), new FrameworkPropertyMetadata(true));
            BackgroundProperty.OverrideMetadata(typeof(Histogram), new FrameworkPropertyMetadata((Brush)Brushes.LightCyan));
        }

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the
        /// layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Background rendering:
            drawingContext.DrawRectangle(Background, null, new Rect(new Size(ActualWidth, ActualHeight)));

            Geometry geometry = GetHistogramGeometry();
            if (geometry == null)
                return;
            drawingContext.DrawGeometry(Fill, Stroke, geometry);
        }

        /// <summary>
        /// Returns null when there is nothing to draw, and OnRender then shows only the background.
        /// </summary>
        private Geometry GetHistogramGeometry()
        {
            if (HistogramValue == null || HistogramValue.Count == 0)
                return null;

            // The peak is taken from index 1 onward, the same range the outline plots. A list with
            // one entry, or with only zeros from index 1, yields no geometry.
            UInt32 Max = 0;
            for (int i = 1; i < HistogramValue.Count; i++)
                Max = Math.Max(Max, HistogramValue[i]);
            if (Max <= 0)
                return null;

            MaxValue = Max;

            StreamGeometry m = new StreamGeometry();

            using (StreamGeometryContext gc = m.Open())
            {
                // The figure starts at bottom-left and is filled but left open. The last LineTo to
                // bottom-right closes the filled area along the bottom edge.
                gc.BeginFigure(new Point(0, ActualHeight), true, false);
                for (int i = 1; i < HistogramValue.Count; i++)
                {
                    // Entry i sits at the fraction i / Count of the width, so with 256 entries and
                    // a width of 512, entry 128 lands at x = 256.
                    double x = ActualWidth * i / HistogramValue.Count;
                    double y;
                    if( !LogNotLin) {
                        // In linear mode, with height 100, a count of 50 against a peak of 200 at
                        // Scale 1 gives y = 75. At Scale 4 the same count reaches y = 0.
                        y = ActualHeight * (1 - ((double)HistogramValue[i] / Max * Scale));
                    } else {
                        // In log mode at Scale 1, the peak itself reaches only log10(2) ≈ 0.30 of
                        // the height (y ≈ 70 for height 100). It needs Scale 9 to touch the top.
                        y = ActualHeight * (1 - Math.Log10(1.0 + (double)HistogramValue[i] / Max * Scale));
                    }
                    // Large scales flatten against the top edge here instead of going outside the
                    // control.
                    y = Math.Max(0, Math.Min(y, ActualHeight));

                    gc.LineTo(new Point(x, y), true, true);
                }

                
                gc.LineTo(new Point(ActualWidth, ActualHeight), true, true);
            }
            m.Freeze();
            return m;
        }
        #endregion
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // A typical wheel notch reports a Delta of 120, which gives a factor of 1.1 up or 0.9
            // down.
            double newScale = Scale * (1.0 + e.Delta / 1200.0);

            // A step that would leave the range 0.01 to 100 is dropped entirely, not clamped, so
            // Scale keeps its last accepted value.
            if (newScale >= 0.01 && newScale <= 100) Scale = newScale;

            base.OnMouseWheel(e);
        }
    }
}
