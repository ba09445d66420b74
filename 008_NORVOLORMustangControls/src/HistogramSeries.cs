/*
 * A DynamicDataDisplay series that draws one rectangle per HistogramEntry. Each rectangle spans
 * the entry's MinX to MaxX horizontally and runs from y = 0 up to either its Count or its
 * BinValue. Drawing happens only when DataSource is an EnumerableDataSource<HistogramEntry>; any
 * other source draws nothing. Changes to Fill or ShowWeightedValues call InvalidateVisual, which
 * triggers a redraw.
 */
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace NORVOLOR.Mustang.Controls
{
  public class HistogramSeries : PointsGraphBase
    {
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            "StrokeThickness", typeof(double), typeof(HistogramSeries),
            new UIPropertyMetadata(1.0));

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke", typeof(Brush), typeof(HistogramSeries),
            new UIPropertyMetadata(Brushes.Black));

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        private static void OnFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var hs = d as HistogramSeries;
            if (hs != null)
            {
                hs.InvalidateVisual();
            }
        }

        public static readonly DependencyProperty FillProperty =
                            DependencyProperty.Register("Fill", typeof(Brush), typeof(HistogramSeries),
                            new UIPropertyMetadata(Brushes.Transparent, OnFillChanged));

        public double BarWidth
        {
            get { return (double)GetValue(BarWidthProperty); }
            set { SetValue(BarWidthProperty, value); }
        }

        public static readonly DependencyProperty BarWidthProperty = DependencyProperty.Register(
            "BarWidth", typeof(double), typeof(HistogramSeries),
            new UIPropertyMetadata(4.0));

        public bool ShowWeightedValues
        {
            get { return (bool)GetValue(ShowWeightedValuesProperty); }
            set { SetValue(ShowWeightedValuesProperty, value); }
        }

        public static readonly DependencyProperty ShowWeightedValuesProperty =
            DependencyProperty.Register("ShowWeightedValues", typeof(bool), 
                typeof(HistogramSeries),
                new UIPropertyMetadata(false, OnShowWeightedValuesChanged));

        private static void OnShowWeightedValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var hs = d as HistogramSeries;
            if (hs != null)
            {
                hs.InvalidateVisual();
            }
        }

        public HistogramSeries()
        {
            // OnRenderCore converts every corner from data to screen coordinates itself, using the
            // viewport transform.
            ManualTranslate = true;
        }

        public HistogramSeries(IPointDataSource dataSource)
            : this()
        {
            DataSource = dataSource;
        }


        protected override void OnRenderCore(DrawingContext dc, RenderState state)
        {
            if (DataSource == null)
                return;

            CoordinateTransform transform;
            transform = Plotter2D.Viewport.Transform;

            // Any other data source type falls through and draws nothing.
            var eds = DataSource as EnumerableDataSource<HistogramEntry>;
            if (eds != null)
            {
                // A single frozen pen is built per render and shared by every bar's outline.
                var pen = new Pen(Stroke, StrokeThickness);
                pen.Freeze();
                foreach (var histogramEntry in eds.Data)
                {
                    // When the flag is set, bar height is BinValue; otherwise it is Count.
                    var value = ShowWeightedValues ? histogramEntry.BinValue : histogramEntry.Count;

                    Point toReferencePoint = new Point(histogramEntry.MinX, 0);
                    // Only the Y value of this point is used. It gives the screen Y of the bar's
                    // top, independent of X.
                    Point topLeft = new Point(0, value).DataToScreen(transform);
                    Point toReferencePointScreen = toReferencePoint.DataToScreen(transform);
                    Point topLeftScreen = new Point(histogramEntry.MinX, value).DataToScreen(transform);
                    Point topRightScreen = new Point(histogramEntry.MaxX, value).DataToScreen(transform);

                    double left = topLeftScreen.X;
                    double top = topLeft.Y;
                    double width = topRightScreen.X - topLeftScreen.X;
                    // Screen Y grows downward. If the top maps to y = 40 and zero maps to y = 300,
                    // height is -260, and the Rect below becomes top 40, height 260. A value below
                    // zero, or a MaxX below MinX, gives a negative size, which the Rect
                    // constructor rejects with an ArgumentException.
                    double height = topLeft.Y - toReferencePointScreen.Y;

                    dc.DrawRectangle(
                        Fill, 
                        pen, 
                        new Rect(
                            left,
                            top,
                            width,
                            -height
                            )
                        );
                }
            }
        }
    }
}
