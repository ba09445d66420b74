using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    /// <summary>
    /// An axis of a spectrum viewer, drawn beside the plot area and as long as it: maps values to
    /// plot-area coordinates (linear or logarithmic, Y growing upwards), zooms, scrolls and scales
    /// itself to the spectra it is told of, within its limits.
    /// </summary>
    public class Axis : Control, IAxis
    {
        private readonly Dictionary<SpectrumVisual, double> visualMaxima = new Dictionary<SpectrumVisual, double>();
        private double minimum;
        private double maximum = 1;
        private double minimumLowerLimit = double.NegativeInfinity;
        private double maximumUpperLimit = double.PositiveInfinity;
        private bool isLocked;
        private bool isAutoScaleEnabled = true;
        private double noisePeakCutoffEnergy = 0.12;
        private bool isNoisePeakExcludedFromScaling;
        private AxisOrientation orientation;
        private ScaleType scaleType;

        /// <summary>Initializes an axis over a range that Reset returns to.</summary>
        public Axis(AxisOrientation orientation, double resetMinimum, double resetMaximum)
        {
            this.orientation = orientation;
            ResetMinimum = resetMinimum;
            ResetMaximum = resetMaximum;
            minimum = resetMinimum;
            maximum = resetMaximum;
            RegisteredListeners.CollectionChanged += (s, e) => InvalidateVisual();
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets or sets the minimum Reset sets.</summary>
        public double ResetMinimum { get; set; }

        /// <summary>Gets or sets the maximum Reset sets (for a Y axis, until it scales itself to the spectra).</summary>
        public double ResetMaximum { get; set; }

        /// <inheritdoc />
        public double Minimum
        {
            get => minimum;
            set => Set(ref minimum, value, true);
        }

        /// <inheritdoc />
        public double Maximum
        {
            get => maximum;
            set => Set(ref maximum, value, true);
        }

        /// <inheritdoc />
        public double MinimumLowerLimit
        {
            get => minimumLowerLimit;
            set => Set(ref minimumLowerLimit, value, false);
        }

        /// <inheritdoc />
        public double MaximumUpperLimit
        {
            get => maximumUpperLimit;
            set => Set(ref maximumUpperLimit, value, false);
        }

        /// <inheritdoc />
        public bool IsLocked
        {
            get => isLocked;
            set => Set(ref isLocked, value, false);
        }

        /// <inheritdoc />
        public bool IsAutoScaleEnabled
        {
            get => isAutoScaleEnabled;
            set
            {
                Set(ref isAutoScaleEnabled, value, false);
                if (value)
                {
                    AutoScale();
                }
            }
        }

        /// <inheritdoc />
        public double NoisePeakCutoffEnergy
        {
            get => noisePeakCutoffEnergy;
            set => Set(ref noisePeakCutoffEnergy, value, false);
        }

        /// <inheritdoc />
        public bool IsNoisePeakExcludedFromScaling
        {
            get => isNoisePeakExcludedFromScaling;
            set => Set(ref isNoisePeakExcludedFromScaling, value, false);
        }

        /// <inheritdoc />
        public AxisOrientation Orientation
        {
            get => orientation;
            set => Set(ref orientation, value, true);
        }

        /// <inheritdoc />
        public ScaleType ScaleType
        {
            get => scaleType;
            set => Set(ref scaleType, value, true);
        }

        /// <inheritdoc />
        public ObservableCollection<IAxisListener> RegisteredListeners { get; } = new ObservableCollection<IAxisListener>();

        private double Length => Orientation == AxisOrientation.X ? ActualWidth : ActualHeight;

        /// <summary>Returns to the reset range, scaling itself to the spectra again.</summary>
        public void Reset()
        {
            Minimum = ResetMinimum;
            Maximum = ResetMaximum;
            IsAutoScaleEnabled = true;
        }

        /// <inheritdoc />
        public double GetPlotAreaCoordinate(double value)
        {
            double fraction = (Transform(value) - Transform(Minimum)) / (Transform(Maximum) - Transform(Minimum));
            return Orientation == AxisOrientation.X ? fraction * Length : (1 - fraction) * Length;
        }

        /// <inheritdoc />
        public IEnumerable<double> GetPlotAreaCoordinates(IEnumerable<double> values) => values.Select(GetPlotAreaCoordinate);

        /// <inheritdoc />
        public double[] GetPlotAreaCoordinates(double[] values) => Array.ConvertAll(values, GetPlotAreaCoordinate);

        /// <inheritdoc />
        public double GetValueAtPosition(double position)
        {
            double fraction = Length <= 0 ? 0 : (Orientation == AxisOrientation.X ? position / Length : 1 - position / Length);
            return InverseTransform(Transform(Minimum) + fraction * (Transform(Maximum) - Transform(Minimum)));
        }

        /// <inheritdoc />
        public void ZoomAboutValue(double zoomIncrementFactor, double centerValue)
        {
            if (zoomIncrementFactor <= 0)
            {
                return;
            }
            double center = Transform(centerValue);
            double newMinimum = InverseTransform(center - (center - Transform(Minimum)) / zoomIncrementFactor);
            double newMaximum = InverseTransform(center + (Transform(Maximum) - center) / zoomIncrementFactor);
            SetRange(Math.Max(newMinimum, MinimumLowerLimit), Math.Min(newMaximum, MaximumUpperLimit));
        }

        /// <inheritdoc />
        public double PositionValueAtPixelByAdjustingMaximum(double value, double position)
        {
            double fraction = Orientation == AxisOrientation.X ? position / Length : 1 - position / Length;
            if (fraction <= 0 || Length <= 0)
            {
                return Maximum;
            }
            return InverseTransform(Transform(Minimum) + (Transform(value) - Transform(Minimum)) / fraction);
        }

        /// <inheritdoc />
        public void ScrollByDelta(double delta)
        {
            delta = Math.Max(delta, MinimumLowerLimit - Minimum);
            delta = Math.Min(delta, MaximumUpperLimit - Maximum);
            SetRange(Minimum + delta, Maximum + delta);
        }

        /// <inheritdoc />
        public void UpdatePoints(SpectrumVisual spectrumVisual)
        {
            var points = spectrumVisual.Points;
            double max = 0;
            foreach (var point in points)
            {
                if ((!IsNoisePeakExcludedFromScaling || point.X > NoisePeakCutoffEnergy) && point.Y > max)
                {
                    max = point.Y;
                }
            }
            visualMaxima[spectrumVisual] = max;
            AutoScale();
        }

        /// <inheritdoc />
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Invalidate();
        }

        /// <summary>Draws the axis line with its ticks and their values.</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var pen = new Pen(Foreground ?? Brushes.Black, 1);
            bool isX = Orientation == AxisOrientation.X;
            bool isLeft = HorizontalAlignment != HorizontalAlignment.Left;
            double edge = isX ? 0 : (isLeft ? ActualWidth : 0);
            drawingContext.DrawLine(pen, isX ? new Point(0, 0) : new Point(edge, 0), isX ? new Point(ActualWidth, 0) : new Point(edge, ActualHeight));
            foreach (double tick in GetTicks())
            {
                double at = GetPlotAreaCoordinate(tick);
                var text = new FormattedText(tick.ToString("G4", CultureInfo.CurrentCulture), CultureInfo.CurrentCulture, FlowDirection,
                                             new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground ?? Brushes.Black, 1.0);
                if (isX)
                {
                    drawingContext.DrawLine(pen, new Point(at, 0), new Point(at, 4));
                    drawingContext.DrawText(text, new Point(at - text.Width / 2, 5));
                }
                else
                {
                    double tickEnd = isLeft ? edge - 4 : edge + 4;
                    drawingContext.DrawLine(pen, new Point(edge, at), new Point(tickEnd, at));
                    drawingContext.DrawText(text, new Point(isLeft ? tickEnd - text.Width - 1 : tickEnd + 1, at - text.Height / 2));
                }
            }
        }

        /// <summary>The tick values: 1, 2 or 5 times a power of ten apart, about five over the range (decades on a log scale).</summary>
        internal IEnumerable<double> GetTicks()
        {
            if (!(Maximum > Minimum))
            {
                yield break;
            }
            if (ScaleType == ScaleType.Logarithmic)
            {
                for (double decade = Math.Pow(10, Math.Floor(Math.Log10(Math.Max(Minimum, 1)))); decade <= Maximum; decade *= 10)
                {
                    if (decade >= Minimum)
                    {
                        yield return decade;
                    }
                }
                yield break;
            }
            double rough = (Maximum - Minimum) / 5;
            double power = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            double step = new[] { 1.0, 2.0, 5.0, 10.0 }.Select(m => m * power).First(s => s >= rough);
            for (double tick = Math.Ceiling(Minimum / step) * step; tick <= Maximum + step * 1e-9; tick += step)
            {
                yield return Math.Abs(tick) < step * 1e-9 ? 0 : tick;
            }
        }

        private double Transform(double value) =>
            ScaleType == ScaleType.Logarithmic ? Math.Log10(Math.Max(value, 1)) : value;

        private double InverseTransform(double value) =>
            ScaleType == ScaleType.Logarithmic ? Math.Pow(10, value) : value;

        /// <summary>For a Y axis that scales itself: the maximum 10% above the highest point of its spectra.</summary>
        internal void AutoScale()
        {
            // Only the spectra still drawn against this axis (registered with it) count.
            var maxima = visualMaxima.Where(entry => RegisteredListeners.Contains(entry.Key)).Select(entry => entry.Value).ToList();
            if (!IsAutoScaleEnabled || Orientation == AxisOrientation.X || maxima.Count == 0)
            {
                return;
            }
            double max = maxima.Max();
            Maximum = Math.Min(max > 0 ? max * 1.1 : ResetMaximum, MaximumUpperLimit);
        }

        private void SetRange(double newMinimum, double newMaximum)
        {
            if (newMaximum > newMinimum)
            {
                minimum = newMinimum;
                maximum = newMaximum;
                OnPropertyChanged(nameof(Minimum));
                OnPropertyChanged(nameof(Maximum));
                Invalidate();
            }
        }

        private void Set<T>(ref T field, T value, bool invalidates, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            OnPropertyChanged(name);
            if (invalidates)
            {
                Invalidate();
            }
        }

        private void Invalidate()
        {
            InvalidateVisual();
            foreach (var listener in RegisteredListeners.ToList())
            {
                listener.AxisInvalidated(this);
            }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
