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
        private bool isLineVisible = true;
        private Brush lineBrush;
        private double lineThickness = 1;
        private double majorTickLength = 4;
        private double minorTickLength;
        private double subMinorTickLength;
        private Thickness labelMargin = new Thickness(1);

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

        /// <summary>Gets or sets whether the axis line is drawn.</summary>
        public bool IsLineVisible
        {
            get => isLineVisible;
            set => Set(ref isLineVisible, value, true);
        }

        /// <summary>Gets or sets the brush of the axis line and ticks; the foreground when null.</summary>
        public Brush LineBrush
        {
            get => lineBrush;
            set => Set(ref lineBrush, value, true);
        }

        /// <summary>Gets or sets the thickness of the axis line and ticks.</summary>
        public double LineThickness
        {
            get => lineThickness;
            set => Set(ref lineThickness, value, true);
        }

        /// <summary>Gets or sets the length of the major (labelled) ticks.</summary>
        public double MajorTickLength
        {
            get => majorTickLength;
            set => Set(ref majorTickLength, value, true);
        }

        /// <summary>Gets or sets the length of the minor ticks, half way between the major ones.</summary>
        public double MinorTickLength
        {
            get => minorTickLength;
            set => Set(ref minorTickLength, value, true);
        }

        /// <summary>Gets or sets the length of the sub-minor ticks, at the other tenths between the major ones.</summary>
        public double SubMinorTickLength
        {
            get => subMinorTickLength;
            set => Set(ref subMinorTickLength, value, true);
        }

        /// <summary>Gets or sets the space between a major tick's end and its value.</summary>
        public Thickness LabelMargin
        {
            get => labelMargin;
            set => Set(ref labelMargin, value, true);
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

        /// <summary>Draws the axis line with its ticks and the major ticks' values.</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var pen = new Pen(LineBrush ?? Foreground ?? Brushes.Black, LineThickness);
            bool isX = Orientation == AxisOrientation.X;
            bool isLeft = HorizontalAlignment != HorizontalAlignment.Left;
            double edge = isX ? 0 : (isLeft ? ActualWidth : 0);
            if (IsLineVisible)
            {
                drawingContext.DrawLine(pen, isX ? new Point(0, 0) : new Point(edge, 0), isX ? new Point(ActualWidth, 0) : new Point(edge, ActualHeight));
            }
            foreach (var (tick, level) in GetTicks())
            {
                double at = GetPlotAreaCoordinate(tick);
                double length = level == 0 ? MajorTickLength : level == 1 ? MinorTickLength : SubMinorTickLength;
                double tickEnd = isX ? length : isLeft ? edge - length : edge + length;
                drawingContext.DrawLine(pen, isX ? new Point(at, 0) : new Point(edge, at), isX ? new Point(at, tickEnd) : new Point(tickEnd, at));
                if (level != 0)
                {
                    continue;
                }
                var text = new FormattedText(tick.ToString("G4", CultureInfo.CurrentCulture), CultureInfo.CurrentCulture, FlowDirection,
                                             new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground ?? Brushes.Black, 1.0);
                if (isX)
                {
                    drawingContext.DrawText(text, new Point(at - text.Width / 2, tickEnd + LabelMargin.Top));
                }
                else
                {
                    drawingContext.DrawText(text, new Point(isLeft ? tickEnd - LabelMargin.Right - text.Width : tickEnd + LabelMargin.Left, at - text.Height / 2));
                }
            }
        }

        /// <summary>
        /// The ticks, each with its level (0 major, 1 minor, 2 sub-minor): major ticks 1, 2 or 5 times a
        /// power of ten apart, about five over the range, the minor tick half way and sub-minor ticks at
        /// the other tenths between them; on a log scale, major ticks at the decades, the minor tick at 5
        /// times and sub-minor ticks at 2, 3, 4, 6, 7, 8 and 9 times each decade.
        /// </summary>
        internal IEnumerable<(double Value, int Level)> GetTicks()
        {
            if (!(Maximum > Minimum))
            {
                yield break;
            }
            bool isLog = ScaleType == ScaleType.Logarithmic;
            double step = 0;
            double first = Math.Pow(10, Math.Floor(Math.Log10(Math.Max(Minimum, 1))));
            if (!isLog)
            {
                double rough = (Maximum - Minimum) / 5;
                double power = Math.Pow(10, Math.Floor(Math.Log10(rough)));
                step = new[] { 1.0, 2.0, 5.0, 10.0 }.Select(m => m * power).First(s => s >= rough);
                first = Math.Floor(Minimum / step) * step;
            }
            double tolerance = step * 1e-9;
            for (double major = first; major <= Maximum + tolerance; major = isLog ? major * 10 : major + step)
            {
                for (int k = 0; k < 10; k++)
                {
                    double tick = isLog ? major * Math.Max(k, 1) : major + k * step / 10;
                    if ((k != 1 || !isLog) && tick >= Minimum - tolerance && tick <= Maximum + tolerance)
                    {
                        yield return (Math.Abs(tick) < tolerance ? 0 : tick, k == 0 ? 0 : k == 5 ? 1 : 2);
                    }
                }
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
