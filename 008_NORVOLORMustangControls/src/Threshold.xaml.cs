using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NORVOLOR.Mustang.Controls
{
    public partial class Threshold : UserControl
    {
        /// <summary>
        /// Lower and upper thresholds both default to 0, the same as the default minimum, so both
        /// thumbs start at the left edge.
        /// </summary>
        public static readonly DependencyProperty LowerThresholdProperty =
            DependencyProperty.Register(
                "LowerThreshold",
                typeof(double),
                typeof(Threshold),
                new PropertyMetadata(0.0, OnLowerThresholdPropertyChanged));

        public static readonly DependencyProperty UpperThresholdProperty =
            DependencyProperty.Register(
                "UpperThreshold",
                typeof(double),
                typeof(Threshold),
                new PropertyMetadata(0.0, OnUpperThresholdPropertyChanged));
        /// <summary>
        /// Property to enable the Attribute MinimumThreshold.
        /// </summary>
        public static readonly DependencyProperty MinimumThresholdProperty =
            DependencyProperty.Register(
                "MinimumThreshold",
                typeof(double),
                typeof(Threshold),
                new PropertyMetadata(0.0, OnMinimumThresholdPropertyChanged));

        /// <summary>
        /// Property to enable the Attribute MaximumThreshold
        /// </summary>
        public static readonly DependencyProperty MaximumThresholdProperty =
            DependencyProperty.Register(
                "MaximumThreshold",
                typeof(double),
                typeof(Threshold),
                new PropertyMetadata(32767.0, OnMaximumThresholdPropertyChanged));

        /// <summary>
        /// Property to enable the Attribute MinimumPermissibleGrayLevel
        /// </summary>
        public static readonly DependencyProperty MinimumPermissibleGrayLevelProperty =
            DependencyProperty.Register(
                "MinimumPermissibleGrayLevel",
                typeof(double),
                typeof(Threshold));

        /// <summary>
        /// Property to enable the Attribute MaximumPermissibleGrayLevel
        /// </summary>
        public static readonly DependencyProperty MaximumPermissibleGrayLevelProperty =
            DependencyProperty.Register(
                "MaximumPermissibleGrayLevel",
                typeof(double),
                typeof(Threshold),
                new PropertyMetadata(double.MaxValue));


        /// <summary>
        /// Constructor to initialize The Threshold Tool View
        /// </summary>
        public Threshold()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the Lower Threshold
        /// </summary>
        public double LowerThreshold
        {
            get { return (double)GetValue(LowerThresholdProperty); }
            set { SetValue(LowerThresholdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Upper Threshold
        /// </summary>
        public double UpperThreshold
        {
            get { return (double)GetValue(UpperThresholdProperty); }
            set { SetValue(UpperThresholdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Minimum Threshold
        /// </summary>
        public double MinimumThreshold
        {
            get { return (double)GetValue(MinimumThresholdProperty); }
            set { SetValue(MinimumThresholdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Maximum Threshold
        /// </summary>
        public double MaximumThreshold
        {
            get { return (double)GetValue(MaximumThresholdProperty); }
            set { SetValue(MaximumThresholdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Minimum Permissible Gray Level
        /// </summary>
        public double MinimumPermissibleGrayLevel
        {
            get { return (double)GetValue(MinimumPermissibleGrayLevelProperty); }
            set { SetValue(MinimumPermissibleGrayLevelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Maximum Permissible Gray Level
        /// </summary>
        public double MaximumPermissibleGrayLevel
        {
            get { return (double)GetValue(MaximumPermissibleGrayLevelProperty); }
            set { SetValue(MaximumPermissibleGrayLevelProperty, value); }
        }

        /// <summary>
        /// Span of threshold values that the full canvas width represents. For example, with a
        /// minimum of 0 and a maximum of 1000 the range is 1000.
        /// </summary>
        private double ThresholdRange
        {
            get { return this.MaximumThreshold - this.MinimumThreshold; }
        }
        private void UpdateLowerThumbPosition()
        {
            // Maps the value to a fraction of the range and then to pixels. For example, a lower
            // threshold of 250 with range 0–1000 gives 0.25, which on a 200-pixel canvas puts the
            // thumb's left edge at 50.
            double Percent = (this.LowerThreshold - this.MinimumThreshold) / this.ThresholdRange;
            this.ThumbLowerThreshold.SetValue(Canvas.LeftProperty, Percent * this.canvas.ActualWidth);
        }
        private void UpdateUpperThumbPosition()
        {
            double Percent = (this.UpperThreshold - this.MinimumThreshold) / this.ThresholdRange;
            this.ThumbUpperThreshold.SetValue(Canvas.LeftProperty, Percent * this.canvas.ActualWidth);
        }

        private void ThumbLowerThreshold_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The new pixel position is the thumb's current Canvas.Left plus this drag step, not
            // the mouse position. For example, left 50 plus a change of 10 gives 60.
            double Pixel = (double)this.ThumbLowerThreshold.GetValue(Canvas.LeftProperty) + e.HorizontalChange;
            // Reverses the pixel mapping: 60 of 200 pixels is 0.3, which with range 0–1000 is 300.
            double Percent = Pixel / this.canvas.ActualWidth;
            double thresholdValue = (Percent * (MaximumThreshold - MinimumThreshold)) +  MinimumThreshold;
            // The value is clamped before it is stored. Setting the property then repositions the
            // thumb from the clamped value, so the thumb stops at the limit rather than following
            // the mouse.
            thresholdValue = ValidateOrClampLowerThresholdValue(this, thresholdValue);
            this.LowerThreshold = thresholdValue;
        }
        private void ThumbUpperThreshold_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Lowers the lower thumb back to z-index 0 so the upper thumb, declared later in the
            // canvas, is drawn on top again. This undoes the raise done when both thumbs met at
            // the maximum.
            Panel.SetZIndex(this.ThumbLowerThreshold, 0);
            double Pixel = (double)this.ThumbUpperThreshold.GetValue(Canvas.LeftProperty) + e.HorizontalChange;
            double Percent = Pixel / this.canvas.ActualWidth;
            double thresholdValue = (Percent * (MaximumThreshold - MinimumThreshold)) + MinimumThreshold;
            thresholdValue = ValidateOrClampUpperThresholdValue(this, thresholdValue);
            this.UpperThreshold = thresholdValue;
        }
        private void ThresholdUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Before layout, ActualWidth is zero, so positions computed while the properties were
            // first set are all at pixel 0. They are recomputed once the real width is known.
            UpdateLowerThumbPosition();
            UpdateUpperThumbPosition();
        }

        private void ThresholdUserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Thumb pixels are proportional to the canvas width, so any resize must recompute
            // them.
            UpdateLowerThumbPosition();
            UpdateUpperThumbPosition();
        }
        /// <summary>
        /// Check and Validate Upper Threshold Value.
        /// </summary>
        private static double ValidateOrClampUpperThresholdValue(Threshold threshold, double thresholdValue)
        {
            // Keeps the upper threshold from crossing below the lower one. The permissible-level
            // check runs second, so it wins if the two limits disagree.
            if (thresholdValue < threshold.LowerThreshold)
            {
                thresholdValue = threshold.LowerThreshold;
            }
            if (thresholdValue > threshold.MaximumPermissibleGrayLevel)
            {
                thresholdValue = threshold.MaximumPermissibleGrayLevel;
            }

            return thresholdValue;
        }
        /// <summary>
        /// Check and Validate Lower Threshold Value.
        /// </summary>
        private static double ValidateOrClampLowerThresholdValue(Threshold threshold, double thresholdValue)
        {
            // Keeps the lower threshold from crossing above the upper one. The minimum permissible
            // gray level is checked afterwards and takes precedence.
            if (thresholdValue > threshold.UpperThreshold)
            {
                thresholdValue = threshold.UpperThreshold;
                // When the lower thumb is pushed onto an upper thumb that sits at the maximum,
                // both overlap at the right edge. The lower thumb is raised so it can still be
                // grabbed and dragged left, since the upper one cannot move further right.
                if (thresholdValue == threshold.MaximumThreshold)
                {
                    Panel.SetZIndex(threshold.ThumbLowerThreshold, 1);
                }
            }
            if (thresholdValue < threshold.MinimumPermissibleGrayLevel)
            {
                thresholdValue = threshold.MinimumPermissibleGrayLevel;
            }
            return thresholdValue;
        }
        /// <summary>
        /// This method is invoked when the UpperThreshold property is changed.
        /// </summary>
        /// <param name="source">The <see cref="DependencyObject"/> on which
        /// the property has changed value.</param>
        /// <param name="e">Event data that is issued by any event that
        /// tracks changes to the effective value of this property.</param>
        private static void OnUpperThresholdPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            // These callbacks are registered only for Threshold, so the source is always this
            // control type.
            Threshold threshold = source as Threshold;
            threshold.UpdateUpperThumbPosition();
        }

        /// <summary>
        /// This method is invoked when the LowerThreshold property is changed.
        /// </summary>
        /// <param name="source">The <see cref="DependencyObject"/> on which
        /// the property has changed value.</param>
        /// <param name="e">Event data that is issued by any event that
        /// tracks changes to the effective value of this property.</param>
        private static void OnLowerThresholdPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            Threshold threshold = source as Threshold;
            threshold.UpdateLowerThumbPosition();
        }
        /// <summary>
        /// This method is invoked when the MinimumThreshold property is changed.
        /// </summary>
        /// <param name="source">The <see cref="DependencyObject"/> on which
        /// the property has changed value.</param>
        /// <param name="e">Event data that is issued by any event that
        /// tracks changes to the effective value of this property.</param>
        private static void OnMinimumThresholdPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            Threshold threshold = source as Threshold;
            double Value = (double)e.NewValue;
            // Pulls both thresholds up to the new minimum. The upper one is raised first, so a
            // lower threshold that was not above the upper one still is not after both moves.
            if (Value > threshold.UpperThreshold)
            {
                threshold.UpperThreshold = Value;
            }

            if (Value > threshold.LowerThreshold)
            {
                threshold.LowerThreshold = Value;
            }
            // Both thumbs are repositioned even if neither threshold changed, because the pixel
            // mapping depends on the minimum itself.
            threshold.UpdateLowerThumbPosition();
            threshold.UpdateUpperThumbPosition();
        }

        /// <summary>
        /// This method is invoked when the MaximumThreshold property is changed.
        /// </summary>
        /// <param name="source">The <see cref="DependencyObject"/> on which
        /// the property has changed value.</param>
        /// <param name="e">Event data that is issued by any event that
        /// tracks changes to the effective value of this property.</param>
        private static void OnMaximumThresholdPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            Threshold threshold = source as Threshold;
            double Value = (double)e.NewValue;
            // Pulls both thresholds down to the new maximum, upper first, so the lower threshold
            // never ends above the upper one.
            if (Value < threshold.UpperThreshold)
            {
                threshold.UpperThreshold = Value;
            }

            if (Value < threshold.LowerThreshold)
            {
                threshold.LowerThreshold = Value;
            };
            // Repositions both thumbs unconditionally, since a new maximum rescales every pixel
            // position.
            threshold.UpdateLowerThumbPosition();
            threshold.UpdateUpperThumbPosition();
        }
    }
}
