/*
 * Defines an event argument carrying a line segment region, and a chart overlay that draws a
 * vertical line at a linescan's reference point. Whenever the overlay is attached to a plotter or
 * the viewport changes, UpdateUI finds the first line graph whose data source is a LinescanView.
 * It converts the reference point index to a data point, then to screen coordinates, and places
 * the line there. The marker is hidden when any of those steps finds nothing or the point falls
 * outside the visible width. Clone copies the line's geometry, visibility and canvas offsets into
 * a new marker.
 */
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using NORVOLOR.Mustang.Controls.Linescan;
using NORVOLOR.Mustang.Data.Linescan;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.Linescan.InteractionTools
{
    /// <summary>
    /// Carries the region passed with a point selection event; the region is stored exactly as
    /// given, null included.
    /// </summary>
    public class LinePointSelectedEventArgs : EventArgs
    {
        private LineSegmentRegion region;

        public LinePointSelectedEventArgs(LineSegmentRegion region)
        {
            this.region = region;
        }

        public LineSegmentRegion Region
        {
            get
            {
                return region;
            }
        }
    }

    /// <summary>
    /// Interaction logic for ReferencePointMarker.xaml
    /// </summary>
    public sealed partial class ReferencePointMarker : ContentGraph, ICloneable
    {
        public ReferencePointMarker() : base()
        {
            InitializeComponent();
        }

        protected override void OnPlotterAttached()
        {
            base.OnPlotterAttached();

            // Reason for call: The plotter might not have been data-bound at OnDataSourceChanged, 
            // and UpdateUI() needs value from PlotterDataSource property
            UpdateUI();
        }

        protected override void OnViewportPropertyChanged(ExtendedPropertyChangedEventArgs e)
        {
            base.OnViewportPropertyChanged(e);

            UpdateUI();
        }

        public void UpdateUI()
        {
            Plotter2D plotter = this.Plotter2D;
            if (plotter == null)
            {
                return;
            }

            Line p = referencePointMarker;
            if (p == null)
            {
                return;
            }

            // Only the first line graph whose data source is a LinescanView is used; other graphs
            // on the plotter are ignored.
            var view = plotter.Children.OfType<LineGraph>().Select(line => line.DataSource).OfType<LinescanView>().FirstOrDefault();

            if (view != null)
            {
                LinescanData data = view.Linescan;
                if (data != null)
                {
                    int referencePointIndex = data.ReferencePointPositionOnLine;
                    // An index of -1 means there is no reference point, so the marker falls
                    // through to being hidden.
                    if (referencePointIndex != -1)
                    {
                        Point markerPoint = LinescanData.GetDataPointFromIndex(data, referencePointIndex);
                        CoordinateTransform transform = plotter.Viewport.Transform;
                        double x = markerPoint.DataToScreen(transform).X;
                        // A one-pixel tolerance on each side keeps the marker visible at the very
                        // edges, so x = -0.5 still shows it while x = -2 hides it.
                        if (x >= -1 && x <= ActualWidth + 1)
                        {
                            Canvas.SetLeft(p, x);
                            p.Visibility = Visibility.Visible;
                            return;
                        }
                    }
                }
            }

            p.Visibility = Visibility.Hidden;
        }

        public object Clone()
        {
            var clone = new ReferencePointMarker()
            {
                referencePointMarker =
                {
                    X1 = referencePointMarker.X1,
                    X2 = referencePointMarker.X2,
                    Y1 = referencePointMarker.Y1,
                    Y2 = referencePointMarker.Y2,
                    Visibility = referencePointMarker.Visibility
                }
            };

            Canvas.SetLeft(clone.referencePointMarker, Canvas.GetLeft(this.referencePointMarker));
            Canvas.SetRight(clone.referencePointMarker, Canvas.GetRight(this.referencePointMarker));
            Canvas.SetTop(clone.referencePointMarker, Canvas.GetTop(this.referencePointMarker));
            Canvas.SetBottom(clone.referencePointMarker, Canvas.GetBottom(this.referencePointMarker));

            return clone;
        }
    }
}
