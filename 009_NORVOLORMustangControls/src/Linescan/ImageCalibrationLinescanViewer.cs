/*
 * Image-calibration linescan viewer that replaces every fit-to-view restriction inherited from the
 * base viewer with one fixed rectangle: the full scanned line length horizontally and 0 to 32767
 * vertically, whatever the data holds. It exposes calibration points and minimum and maximum
 * values as bindable properties for its template. Each time a line is added, it moves the
 * plotter's adjustable horizontal points to the end of the children list, after the new line.
 */
using System.Linq;
using System.Windows;
using NORVOLOR.Mustang.Controls.Properties;
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Data.Linescan;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace NORVOLOR.Mustang.Controls.Linescan;

public class ImageCalibrationLinescanViewer : LinescanViewer
{
    private class AxesViewerFitRestriction : ViewportRestriction
    {
        private readonly ImageCalibrationLinescanViewer viewer;

        public AxesViewerFitRestriction(ImageCalibrationLinescanViewer viewer)
        {
            this.viewer = viewer;
        }

        /// <summary>
        /// Ignores both the previous rectangle and the shape of the proposed one, except to pass it
        /// through unchanged when it is empty or when there is no viewer or linescan.
        /// </summary>
        public override DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport)
        {
            if (proposedDataRect.IsEmpty)
            {
                return proposedDataRect;
            }

            if (viewer == null || viewer.Linescan == null)
            {
                return proposedDataRect;
            }

            // Without an acquisition area the width stays at 1.0.
            double lineLength = 1.0;
            ScannedAreaOfInterest acquisitionArea = viewer.Linescan.AcquisitionArea;
            if (acquisitionArea != null)
            {
                ILinescanPositionInfo positionInfo = viewer.Linescan.PositionInfo;
                // Start-to-end vector length times full-scale deflection times 1000; e.g. length
                // 0.5 with deflection 2 gives a width of 1000.
                lineLength = (positionInfo.End - positionInfo.Start).Length * acquisitionArea.FullScaleDeflectionmm * 1000.0;
            }

            return new DataRect(0.0, 0.0, lineLength, 32767.0);
        }
    }

    public static readonly DependencyProperty CalibrationPointsProperty = DependencyProperty.Register("CalibrationPoints", typeof(object), typeof(ImageCalibrationLinescanViewer), new PropertyMetadata((PropertyChangedCallback)null));

    public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register("MinimumValue", typeof(double), typeof(ImageCalibrationLinescanViewer), new PropertyMetadata((PropertyChangedCallback)null));

    public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue", typeof(double), typeof(ImageCalibrationLinescanViewer), new PropertyMetadata((PropertyChangedCallback)null));

    public double MinimumValue
    {
        get
        {
            return (double)GetValue(MinimumValueProperty);
        }
        set
        {
            SetValue(MinimumValueProperty, value);
        }
    }

    public double MaximumValue
    {
        get
        {
            return (double)GetValue(MaximumValueProperty);
        }
        set
        {
            SetValue(MaximumValueProperty, value);
        }
    }

    public object CalibrationPoints
    {
        get
        {
            return GetValue(CalibrationPointsProperty);
        }
        set
        {
            SetValue(CalibrationPointsProperty, value);
        }
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        base.VerticalAxisTitle = NORVOLOR.Mustang.Controls.Properties.Resources.ImageCalibrationVerticalAxisLabel;
        // ToList takes a snapshot because removing items from the collection while enumerating it
        // directly would throw.
        foreach (ViewportRestriction item in base.Plotter.FitToViewRestrictions.ToList())
        {
            base.Plotter.FitToViewRestrictions.Remove(item);
        }

        AxesViewerFitRestriction fitRestriction = new AxesViewerFitRestriction(this);
        base.Plotter.FitToViewRestrictions.Add(fitRestriction);
    }

    protected override void AddLineToPlotter(LinescanData linescan)
    {
        if (base.Plotter == null || linescan == null)
        {
            return;
        }

        base.AddLineToPlotter(linescan);

        // Removing and re-adding each point moves it to the end of the children, after the line
        // just added by the base call; the snapshot keeps this re-adding from disturbing the loop.
        foreach (AdjustableHorizontalPoint item in base.Plotter.Children.OfType<AdjustableHorizontalPoint>().ToList())
        {
            base.Plotter.Children.Remove(item);
            base.Plotter.Children.Add(item);
        }
    }

    static ImageCalibrationLinescanViewer()
    {
        // Makes the theme style keyed to this type apply instead of the base viewer's style.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageCalibrationLinescanViewer), (PropertyMetadata)new FrameworkPropertyMetadata((object)typeof(ImageCalibrationLinescanViewer)));
    }
}
