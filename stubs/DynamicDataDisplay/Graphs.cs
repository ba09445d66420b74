// Stand-in for DynamicDataDisplay (not served by any registry): graphs drawn in the plotter's
// central grid; a line graph joins its points, a marker graph draws a marker at each point.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// What a graph is drawn with: the visible rectangle and the screen rectangle.
    /// </summary>
    public class RenderState
    {
        /// <summary>Initializes the state.</summary>
        public RenderState(DataRect visible, Rect output)
        {
            Visible = visible;
            Output = output;
        }

        /// <summary>Gets the visible rectangle.</summary>
        public DataRect Visible { get; }

        /// <summary>Gets the screen rectangle.</summary>
        public Rect Output { get; }
    }

    /// <summary>
    /// The description of a graph in a legend.
    /// </summary>
    public class Description
    {
    }

    /// <summary>
    /// The legend description of a graph drawn with a pen.
    /// </summary>
    public class PenDescription : Description
    {
    }

    /// <summary>
    /// A list of screen points of which only those between two X borders are visited.
    /// </summary>
    public class FakePointList
    {
        private readonly IList<Point> points;

        /// <summary>Initializes the list.</summary>
        public FakePointList(IList<Point> points)
        {
            this.points = points;
        }

        /// <summary>Gets the points between the borders.</summary>
        public IEnumerable<Point> Visible { get; private set; } = Enumerable.Empty<Point>();

        /// <summary>Sets the X borders of the visible points.</summary>
        public void SetXBorders(double left, double right)
        {
            Visible = points.Where(p => p.X >= left && p.X <= right).ToList();
        }
    }

    /// <summary>
    /// A graph element drawn over the plotter's viewport.
    /// </summary>
    public abstract class ViewportElement2D : FrameworkElement, IPlotterElement
    {
        /// <summary>The screen points a graph left visible, for those that provide them.</summary>
        public static readonly DependencyProperty VisiblePointsProperty = DependencyProperty.RegisterAttached(
            "VisiblePoints", typeof(ReadOnlyCollection<Point>), typeof(ViewportElement2D), new FrameworkPropertyMetadata(null));

        /// <summary>Gets the plotter.</summary>
        public Plotter Plotter => Plotter2D;

        /// <summary>Gets the plotter as a two-dimensional one.</summary>
        public Plotter2D Plotter2D { get; private set; }

        /// <summary>Gets the plotter's viewport.</summary>
        public Viewport2D Viewport => Plotter2D?.Viewport;

        /// <summary>Gets or sets the z-order inside the central grid.</summary>
        public int ZIndex
        {
            get => Panel.GetZIndex(this);
            set => Panel.SetZIndex(this, value);
        }

        /// <summary>Gets or sets whether the graph is moved by Offset rather than recomputed.</summary>
        public bool ManualTranslate { get; set; }

        /// <summary>Gets or sets the offset the graph is drawn at.</summary>
        public Vector Offset { get; set; }

        /// <summary>Gets whether the graph is drawn at an offset.</summary>
        public bool IsTranslated => ManualTranslate && Offset != default(Vector);

        /// <summary>Gets or sets whether the graph keeps the points it left visible.</summary>
        public bool ProvideVisiblePoints { get; set; }

        /// <summary>Sets the visible points of a graph.</summary>
        public static void SetVisiblePoints(DependencyObject obj, ReadOnlyCollection<Point> points) =>
            obj.SetValue(VisiblePointsProperty, points);

        /// <summary>Gets the current transform.</summary>
        public CoordinateTransform GetTransform() => Viewport?.Transform ?? CoordinateTransform.CreateDefault();

        /// <summary>Recomputes the graph and draws it again.</summary>
        public void Update()
        {
            if (Plotter2D != null)
            {
                UpdateCore();
            }
            InvalidateVisual();
        }

        /// <inheritdoc />
        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            Plotter2D = (Plotter2D)plotter;
            plotter.CentralGrid.Children.Add(this);
            Plotter2D.Viewport.PropertyChanged += OnViewportPropertyChanged;
            Update();
        }

        /// <inheritdoc />
        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            Plotter2D.Viewport.PropertyChanged -= OnViewportPropertyChanged;
            plotter.CentralGrid.Children.Remove(this);
            Plotter2D = null;
        }

        /// <summary>Creates the legend description.</summary>
        protected virtual Description CreateDefaultDescription() => new Description();

        /// <summary>Recomputes what is drawn.</summary>
        protected virtual void UpdateCore()
        {
        }

        /// <summary>Draws the graph.</summary>
        protected virtual void OnRenderCore(DrawingContext dc, RenderState state)
        {
        }

        /// <summary>Called when the visible rectangle changes.</summary>
        protected virtual void OnVisibleChanged(DataRect newRect, DataRect oldRect)
        {
        }

        /// <summary>Called when the screen rectangle changes.</summary>
        protected virtual void OnOutputChanged(Rect newRect, Rect oldRect)
        {
        }

        /// <inheritdoc />
        protected override void OnRender(DrawingContext drawingContext)
        {
            var viewport = Viewport;
            if (viewport != null)
            {
                OnRenderCore(drawingContext, new RenderState(viewport.Visible, viewport.Output));
            }
        }

        private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Viewport2D.Visible))
            {
                OnVisibleChanged((DataRect)e.NewValue, (DataRect)e.OldValue);
            }
            else if (e.PropertyName == nameof(Viewport2D.Output))
            {
                OnOutputChanged((Rect)e.NewValue, (Rect)e.OldValue);
            }
            Update();
        }
    }

    /// <summary>
    /// A graph of the points of a data source.
    /// </summary>
    public abstract class PointsGraphBase : ViewportElement2D
    {
        /// <summary>The data source.</summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            nameof(DataSource), typeof(IPointDataSource), typeof(PointsGraphBase),
            new FrameworkPropertyMetadata(null, (d, e) => ((PointsGraphBase)d).OnDataSourceChanged(e)));

        /// <summary>Gets or sets the data source.</summary>
        public IPointDataSource DataSource
        {
            get => (IPointDataSource)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        /// <summary>Gets the context the data source maps its points with.</summary>
        public DependencyObject GetContext() => this;

        /// <summary>Gets the points of the data source, in data coordinates.</summary>
        public IList<Point> GetPoints() => DataSource?.GetPoints(GetContext()) ?? new List<Point>();

        /// <summary>Called when the data source is replaced.</summary>
        protected virtual void OnDataSourceChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.OldValue is IPointDataSource oldSource)
            {
                oldSource.DataChanged -= OnDataSourceDataChanged;
            }
            if (args.NewValue is IPointDataSource newSource)
            {
                newSource.DataChanged += OnDataSourceDataChanged;
            }
            Update();
        }

        /// <summary>Called when the data source's data changes.</summary>
        protected virtual void OnDataChanged()
        {
            Update();
        }

        private void OnDataSourceDataChanged(object sender, EventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                OnDataChanged();
            }
            else
            {
                Dispatcher.BeginInvoke((Action)OnDataChanged);
            }
        }
    }

    /// <summary>
    /// A graph that joins its points with a line.
    /// </summary>
    public class LineGraph : PointsGraphBase
    {
        /// <summary>The pen of the line.</summary>
        public static readonly DependencyProperty LinePenProperty = DependencyProperty.Register(
            nameof(LinePen), typeof(Pen), typeof(LineGraph),
            new FrameworkPropertyMetadata(new Pen(Brushes.Blue, 1), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>Gets or sets the pen of the line.</summary>
        public Pen LinePen
        {
            get => (Pen)GetValue(LinePenProperty);
            set => SetValue(LinePenProperty, value);
        }

        /// <summary>Sets the content bounds to the points' bounds.</summary>
        protected override void UpdateCore()
        {
            var points = GetPoints();
            if (points.Count > 0)
            {
                Viewport2D.SetContentBounds(this, BoundsHelper.GetViewportBounds(points, GetTransform().DataTransform));
            }
        }

        /// <summary>Draws the line through the points.</summary>
        protected override void OnRenderCore(DrawingContext dc, RenderState state)
        {
            var points = GetPoints();
            if (points.Count < 2 || LinePen == null)
            {
                return;
            }
            var screen = GetTransform().DataToScreenAsList(points);
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(screen[0], false, false);
                context.PolyLineTo(screen.Skip(1).ToList(), true, true);
            }
            geometry.Freeze();
            dc.DrawGeometry(null, LinePen, geometry);
        }
    }

    /// <summary>
    /// A graph that draws a marker at each of its points.
    /// </summary>
    public class MarkerPointsGraph : PointsGraphBase
    {
        /// <summary>The marker.</summary>
        public static readonly DependencyProperty MarkerProperty = DependencyProperty.Register(
            nameof(Marker), typeof(PointMarker), typeof(MarkerPointsGraph),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>Initializes the graph.</summary>
        public MarkerPointsGraph()
        {
        }

        /// <summary>Initializes the graph of a data source.</summary>
        public MarkerPointsGraph(IPointDataSource dataSource)
        {
            DataSource = dataSource;
        }

        /// <summary>Gets or sets the marker.</summary>
        public PointMarker Marker
        {
            get => (PointMarker)GetValue(MarkerProperty);
            set => SetValue(MarkerProperty, value);
        }

        /// <summary>Draws the marker at each visible point.</summary>
        protected override void OnRenderCore(DrawingContext dc, RenderState state)
        {
            if (Marker == null)
            {
                return;
            }
            var transform = GetTransform();
            foreach (var point in GetPoints())
            {
                var screen = transform.DataToScreen(point);
                if (state.Output.Contains(screen))
                {
                    Marker.Render(dc, screen);
                }
            }
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Filters
{
    /// <summary>
    /// A filter that thins the screen points of a graph.
    /// </summary>
    public interface IPointsFilter
    {
        /// <summary>Filters the points drawn in a screen rectangle.</summary>
        List<Point> Filter(List<Point> points, Rect screenRect);
    }

    /// <summary>
    /// Filters applied one after the other.
    /// </summary>
    public class FilterCollection : ObservableCollection<IPointsFilter>
    {
        /// <summary>Applies every filter in turn; with none, the points are kept.</summary>
        public List<Point> Filter(List<Point> points, Rect screenRect)
        {
            foreach (var filter in this)
            {
                points = filter.Filter(points, screenRect);
            }
            return points;
        }
    }
}
