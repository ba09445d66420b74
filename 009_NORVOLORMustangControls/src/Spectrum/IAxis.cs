/*
 * Declares a plot axis: a value range with lower and upper limits, lock, auto-scaling and
 * noise-peak exclusion settings, orientation, and linear or logarithmic scale. It converts between
 * values and plot-area coordinates, zooms about a value and scrolls by a delta. It also keeps a
 * collection of IAxisListener objects, each exposing AxisInvalidated.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public enum AxisOrientation
    {
        X,
        Y
    }

    public interface IAxis : IInputElement, INotifyPropertyChanged
    {
        void Reset();

        double Minimum { get; set; }

        double MinimumLowerLimit { get; set; }

        double Maximum { get; set; }

        double MaximumUpperLimit { get; set; }

        bool IsLocked { get; set; }

        bool IsAutoScaleEnabled { get; set; }

        double NoisePeakCutoffEnergy { get; set; }

        bool IsNoisePeakExcludedFromScaling { get; set; }

        AxisOrientation Orientation { get; set; }

        ScaleType ScaleType { get; set; }

        ObservableCollection<IAxisListener> RegisteredListeners { get; }

        double GetPlotAreaCoordinate(double value);
        IEnumerable<double> GetPlotAreaCoordinates(IEnumerable<double> values);
        /// <summary>
        /// Array overload beside the enumerable one, so callers holding arrays get an array back.
        /// </summary>
        double[] GetPlotAreaCoordinates(double[] values);

        double GetValueAtPosition(double position);

        void ZoomAboutValue(double zoomIncrementFactor, double centerValue);

        double PositionValueAtPixelByAdjustingMaximum(double value, double position);

        void ScrollByDelta(double delta);

        void UpdatePoints(SpectrumVisual spectrumVisual);
    }

    public interface IAxisListener
    {
        /// <summary>
        /// Receives the invalidated axis as its argument, so one listener can serve several axes.
        /// </summary>
        void AxisInvalidated(IAxis axis);
    }
}
