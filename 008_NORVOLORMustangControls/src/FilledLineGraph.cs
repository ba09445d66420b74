using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.Filters;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Defines a filled line graph in the viewport using IPointDataSource.
    /// </summary>
    public class FilledLineGraph : LineGraph
    {
        /// <summary>
        /// Identifies the Band DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
          "Fill",
            typeof(Brush),
            typeof(FilledLineGraph),
            new PropertyMetadata(null, OnFillPropertyChanged));

        /// <summary>
        /// Identifies the Data DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
          "Data",
            typeof(IPointDataSource),
            typeof(FilledLineGraph),
            new PropertyMetadata(null));

        /// <summary>
        /// Temporary storage for filtered points of the LineGraph.
        /// </summary>
        private FakePointList filteredPoints;

        /// <summary>
        /// The all points in this plot. Shared.
        /// </summary>
        private List<Point> allPoints;

        /// <summary>
        /// Points filters.
        /// </summary>
        private readonly FilterCollection filters = new FilterCollection();

        /// <summary>
        /// Geometry of this plot.
        /// </summary>
        private readonly StreamGeometry streamGeometry = new StreamGeometry();

        /// <summary>
        /// Initializes a new instance of the <see cref="FilledLineGraph"/> class.
        /// </summary>
        public FilledLineGraph()
        {
            // The graph appears in the legend with the PenDescription created below.
            Legend.SetVisibleInLegend(this, true);
            // OnRenderCore applies Offset itself by pushing a TranslateTransform when IsTranslated
            // is set.
            ManualTranslate = true;
            // Any change to the filter set clears the cached points and triggers a new update.
            filters.CollectionChanged += OnFiltersCollectionChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilledLineGraph"/> class.
        /// </summary>
        /// <param name="pointSource">Source of LineGraph's points.</param>
        public FilledLineGraph(IPointDataSource pointSource)
            : this()
        {
            DataSource = pointSource;
        }

        /// <summary>
        /// Gets or sets the band brush.
        /// </summary>
        /// <value>The band brush.</value>
        public Brush Fill
        {
            get
            {
                return (Brush)GetValue(FillProperty);
            }

            set
            {
                SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the source of points for this LineGraph.
        /// </summary>
        /// <value>The data.</value>
        public IPointDataSource Data
        {
            get
            {
                return (IPointDataSource)GetValue(DataProperty);
            }

            set
            {
                SetValue(DataProperty, value);
            }
        }

        /// <summary>
        /// Creates the default description.
        /// </summary>
        /// <returns></returns>
        protected override Description CreateDefaultDescription()
        {
            return new PenDescription();
        }

        /// <summary>
        /// Resets filtered points information.
        /// </summary>
        /// <param name="newRect">The new viewport's output rect.</param>
        /// <param name="oldRect">The old viewport's output rect.</param>
        protected override void OnOutputChanged(Rect newRect, Rect oldRect)
        {
            // Clearing filteredPoints makes UpdateCore take the full recompute path.
            filteredPoints = null;
            base.OnOutputChanged(newRect, oldRect);
        }

        /// <summary>
        /// Resets filtered points information.
        /// </summary>
        protected override void OnDataChanged()
        {
            filteredPoints = null;
            base.OnDataChanged();
        }

        /// <summary>
        /// Resets filtered points information.
        /// </summary>
        /// <param name="args">The args.</param>
        protected override void OnDataSourceChanged(DependencyPropertyChangedEventArgs args)
        {
            filteredPoints = null;

            base.OnDataSourceChanged(args);
        }

        /// <summary>
        /// Resets filtered points information.
        /// </summary>
        /// <param name="newRect">The new visible rect.</param>
        /// <param name="oldRect">The old visible rect.</param>
        protected override void OnVisibleChanged(DataRect newRect, DataRect oldRect)
        {
            // Only a change in size clears the cache. A move that keeps the same size leaves it in
            // place.
            if (newRect.Size != oldRect.Size)
            {
                filteredPoints = null;
            }

            base.OnVisibleChanged(newRect, oldRect);
        }
        /// <inheritdoc />
        protected override void UpdateCore()
        {
            // Nothing is computed until there is a data source and the graph is attached to a
            // plotter.
            if (DataSource == null ||
                Plotter == null)
            {
                return;
            }

            var output = Viewport.Output;
            var transform = GetTransform();

            DataRect viewportBounds;
            if (filteredPoints == null || !(transform.DataTransform is IdentityTransform))
            {
                var points = GetPoints();
                // An empty source returns before content bounds or visible points are set.
                if (!points.Any())
                {
                    allPoints = null;
                    return;
                }

                viewportBounds = BoundsHelper.GetViewportBounds(points, transform.DataTransform);

                Viewport2D.SetContentBounds(this, viewportBounds);

                // Fetched again so that the screen conversion uses the transform as it stands
                // after the content bounds are set.
                transform = GetTransform();
                var screenPoints = transform.DataToScreenAsList(points);
                // a bit cheating.. could be optimized.
                var bottom = transform.DataToScreenAsList(new[] { new Point(points.First().X, 0), new Point(points.Last().X, 0) }).ToList();
                // Filters run on the screen points before the baseline corners are added, so the
                // corners are never filtered out.
                allPoints = FilterPoints(screenPoints);
                allPoints.Insert(0, bottom.First());
                allPoints.Add(bottom.Last());

                if (ProvideVisiblePoints)
                {
                    // Visible points are kept in viewport coordinates, not screen ones. The
                    // identity transform needs no conversion.
                    var visiblePointsList = new List<Point>(screenPoints.Count);
                    if (transform.DataTransform is IdentityTransform)
                    {
                        visiblePointsList.AddRange(points);
                    }
                    else
                    {
                        var e = points.DataToViewport(transform.DataTransform);
                        visiblePointsList.AddRange(e);
                    }

                    SetVisiblePoints(this, new System.Collections.ObjectModel.ReadOnlyCollection<Point>(visiblePointsList));
                }

                // The screen points were just computed for the current output, so no earlier
                // offset still applies.
                Offset = new Vector();
            }
            else
            {
                double left = output.Left;
                double right = output.Right;
                Vector offset = Offset;
                left -= offset.X;
                right -= offset.X;
                filteredPoints.SetXBorders(left, right);
            }
        }
        /// <inheritdoc />
        protected override void OnRenderCore(DrawingContext dc, RenderState state)
        {
            if (DataSource == null)
            {
                return;
            }
            if (allPoints != null && allPoints.Any())
            {
                // Opening the shared geometry replaces its previous figure on every render.
                using (StreamGeometryContext context = streamGeometry.Open())
                {
                    // The figure is filled and closed, so the last baseline corner joins back to
                    // the first.
                    context.BeginFigure(allPoints.First(), true, true);
                    context.PolyLineTo(allPoints, true, true);
                }
                bool ftranslated = IsTranslated;
                if (ftranslated)
                {
                    dc.PushTransform(new TranslateTransform(Offset.X, Offset.Y));
                }
                // Fill and outline use the same brush, because LinePen is built from Fill.
                dc.DrawGeometry(Fill, LinePen, streamGeometry);
                if (ftranslated)
                {
                    dc.Pop();
                }
            }
        }
        /// <summary>
        /// Applies filters if needed.
        /// </summary>
        /// <param name="points">Points to filter.</param>
        /// <returns>Filtered points.</returns>
        private List<Point> FilterPoints(List<Point> points)
        {
            List<Point> filteredP =  filters.Filter(points, Viewport.Output);
            return filteredP;
        }

        /// <summary>
        /// Called when [filters collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnFiltersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            filteredPoints = null;
            Update();
        }

        /// <summary>
        /// Called when the fill property is changed.
        /// </summary>
        private void OnFillChanged()
        {
            // Freezing acts on the caller's brush, which becomes read-only. A brush that cannot be
            // frozen throws here.
            if (Fill != null)
            {
                Fill.Freeze();
            }
            // The outline is one device-independent unit wide.
            LinePen = new Pen(Fill, 1);
            LinePen.Freeze();
        }

        /// <summary>
        /// Called when [band brush property changed].
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject"/> instance containing the event data.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnFillPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilledLineGraph theGraph = d as FilledLineGraph;
            if (theGraph == null) return;
            theGraph.OnFillChanged();
        }
    }
}
