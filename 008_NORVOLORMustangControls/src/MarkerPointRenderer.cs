namespace NORVOLOR.Mustang.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Microsoft.Research.DynamicDataDisplay;

    /// <summary>
    /// Render uses the given renderingInfoForMarkerPoints to render the points as particular geo shapes
    /// colouring them according to the mergingMode.
    /// </summary>
    internal class MarkerPointRenderer
    {
        /// <summary>
        /// Caps how many points merge into one marker; it is also the number of shade buckets,
        /// indexed from 0 to 9.
        /// </summary>
        public const int OverlapSaturationCount = 10;

        public MarkerPointRenderer(GeometricPointMarker referenceMarker, GeometricPointMarker selectedMarker, MarkerPointsGraphMergingMode mergingMode, bool isSampling)
        {
            this.ReferenceMarker = referenceMarker;
            this.SelectedMarker = selectedMarker;
            this.MergingMode = mergingMode;
            this.IsSampling = isSampling;
        }

        /// <summary>
        /// Gets or sets the regular marker geometries.  These are the default markers for the typical use-case
        /// where point count isn't an issue.
        /// </summary>
        public GeometryWithFill[] RegularGeometries { get; private set; }

        /// <summary>
        /// Gets the range of the markers in the axis co-ordinate system.
        /// </summary>
        public DataRect Bounds { get; set; }

        /// <summary>
        /// Gets a value indicating whether the selection marker was provided.
        /// </summary>
        public bool SelectionMarkerProvided { get; private set; }

        /// <summary>
        /// Gets the reference marker instance.
        /// </summary>
        public GeometricPointMarker ReferenceMarker { get; }

        /// <summary>
        /// Gets the selected marker instance.
        /// </summary>
        public GeometricPointMarker SelectedMarker { get; }

        /// <summary>
        /// Gets the brush fill for the selected marker.
        /// </summary>
        public Brush SelectedMarkerFill { get; }

        /// <summary>
        /// Gets the value of the merging mode that determines of we use colour-hue or size to represent overlapping points.
        /// </summary>
        public MarkerPointsGraphMergingMode MergingMode { get; }

        /// <summary>
        /// Gets a value indicating whether <see cref="MarkerPointsGraph"/> supports Sampling 
        /// </summary>
        public bool IsSampling { get; }

        /// <summary>
        /// Gets or sets the point marker geometries used in the standard case where there are no overlaps.
        /// </summary>
        public GeometryWithFill[] Geometries { get; private set; }

        /// <summary>
        /// Gets or sets the geometry of the point markers that have been selected by the user.
        /// </summary>
        public GeometryWithFill SelectionGeometryGroup { get; private set; }

        /// <summary>
        /// Render the markers using the information in the renderingInfoForMarkerPoints.
        /// </summary>
        /// <param name="drawingContext">The context onto which we draw.</param>
        /// <param name="renderingInfoForMarkerPoints">A collection of render instructions for the points to be rendered.</param>
        public void Render(DrawingContext drawingContext, IEnumerable<IEnumerable<MarkerPointRenderInfo>> renderingInfoForMarkerPoints)
        {
            this.AssignMarkerPointGeometries(renderingInfoForMarkerPoints);
            this.DrawGeometry(drawingContext);
        }

        private void AssignMarkerPointGeometries(IEnumerable<IEnumerable<MarkerPointRenderInfo>> columnBins)
        {
            // Reset on every render, so geometries from the previous frame are never carried over.
            this.Geometries = new GeometryWithFill[OverlapSaturationCount];
            this.SelectionGeometryGroup = new GeometryWithFill(
                new GeometryGroup
                {
                    FillRule = FillRule.Nonzero
                },
                this.SelectedMarkerFill as SolidColorBrush);

            // Points are merged only within a single column, never across columns.
            foreach (IEnumerable<MarkerPointRenderInfo> column in columnBins)
            {
                var bindedPoints = new List<MarkerPointRenderInfo>();

                if (column == null)
                {
                    continue;
                }

                // We want to process points in 'Y' axis order to get as close as possible to a nice 'rectangular'amalgamation of overlapping points.
                var orderedPoints = column.OrderBy(p => p.ScreenPoint.Y).ToList();

                foreach (MarkerPointRenderInfo point in orderedPoints)
                {
                    // The first non-saturated marker that overlaps absorbs the point, so a full
                    // marker stops absorbing and a new marker starts.
                    MarkerPointRenderInfo overlapTarget = bindedPoints.FirstOrDefault(
                        dp => point.BoundsRect.IntersectsWith(dp.BoundsRect)
                            && dp.PointCount < OverlapSaturationCount);

                    // We will represent matching points by increasing point count, moving the lower object to the centre of the overlap.
                    if (overlapTarget != null)
                    {
                        // Update point and moved target amalgamated marker.
                        overlapTarget.PointCount++;
                        // The merged marker moves halfway toward each absorbed point. For example,
                        // a marker at x=10 absorbing a point at x=14 moves to 12, which also moves
                        // its BoundsRect.
                        double xOffset = point.ScreenPoint.X - overlapTarget.ScreenPoint.X;
                        double yOffset = point.ScreenPoint.Y - overlapTarget.ScreenPoint.Y;
                        overlapTarget.ScreenPoint = new Point(
                            overlapTarget.ScreenPoint.X + (xOffset * 0.5),
                            overlapTarget.ScreenPoint.Y + (yOffset * 0.5));
                    }
                    else
                    {
                        bindedPoints.Add(point);
                    }
                }

                // RegularGeometries is an alias of the same array as Geometries, so the buckets
                // filled here are the ones DrawGeometry reads.
                this.RegularGeometries = this.Geometries;

                this.SelectionMarkerProvided = this.SelectedMarker.Geometry != null;

                this.RenderPointsInColumn(bindedPoints);
            }
        }

        /// <summary>
        /// Adds each point's geometry to the bucket for its overlap count, creating the bucket's
        /// brush on first use.
        /// </summary>
        public void RenderPointsInColumn(IEnumerable<MarkerPointRenderInfo> markerPoints)
        {
            double GetSizeBoost(MarkerPointRenderInfo mp)
            {
                if (this.MergingMode != MarkerPointsGraphMergingMode.Size)
                {
                    return 0.0;
                }

                // In Size mode the boost equals the merged count, up to 10, added to the marker's
                // radius or half size.
                return Math.Min(mp.PointCount, OverlapSaturationCount);
            }

            void AdjustBrushForMergingMode(SolidColorBrush brush, int oc)
            {
                if (this.MergingMode == MarkerPointsGraphMergingMode.Hue)
                {
                    Shade(brush, oc);
                }
            }

            // Render points bucketed into a vertical strip.
            foreach (MarkerPointRenderInfo renderPoint in markerPoints)
            {
                int overlapCount = renderPoint.PointCount - 1;
                // In Hue mode each overlap count has its own bucket and shaded brush; in every
                // other mode all points share bucket 0.
                int geometryGroupIndex = this.MergingMode == MarkerPointsGraphMergingMode.Hue ? GetBrushIndex(overlapCount) : 0;

                // Lazy creation of the marker geometries, where we choose a colour to represent number of superimposed points.
                // if it's default means we don't have use the GeometryWithFill
                if (this.RegularGeometries[geometryGroupIndex] == default(GeometryWithFill))
                {
                    // The brush is cloned because Shade mutates and freezes it, which would
                    // otherwise alter the reference marker's fill.
                    SolidColorBrush geomBrush = this.ReferenceMarker.Fill.Clone() as SolidColorBrush;
                    AdjustBrushForMergingMode(geomBrush, overlapCount);

                    this.RegularGeometries[geometryGroupIndex] =
                        new GeometryWithFill(
                            new GeometryGroup
                            {
                                FillRule = FillRule.Nonzero
                            },
                            geomBrush);
                }

                // We do the sampling rendering here
                Geometry geometry = null;
                double sizeBoost = GetSizeBoost(renderPoint);
                if (this.IsSampling)
                {
                    PathFigureCollection samplePathCollection = DrawMarkerGeometry(
                            renderPoint,
                            this.ReferenceMarker.Geometry,
                            this.SelectionMarkerProvided,
                            sizeBoost);

                    if (samplePathCollection.Count != 0)
                    {
                        geometry = new PathGeometry(samplePathCollection) { FillRule = FillRule.Nonzero };
                    }
                }

                // Falls back to a scaled copy of the marker when sampling is off, or to an unscaled
                // copy when the shape is neither a rectangle nor an ellipse.
                if (geometry is null)
                {
                    geometry = CreateGeometryMarker(this.ReferenceMarker.Geometry, renderPoint, sizeBoost)
                        ?? this.ReferenceMarker.Geometry?.CloneCurrentValue();
                }

                if (geometry != null)
                {
                    this.RegularGeometries[geometryGroupIndex].GeometryGroup.Children.Add(geometry);
                }

                if (renderPoint.IsSelected && this.SelectionMarkerProvided)
                {
                    Geometry selectionGeom = null;

                    PathFigureCollection selectionPathCollection = DrawSelectionGeometry(renderPoint, this.SelectedMarker.Geometry, sizeBoost);

                    if (selectionPathCollection.Count != 0)
                    {
                        selectionGeom = new PathGeometry(selectionPathCollection) { FillRule = FillRule.Nonzero };
                    }
                    else
                    {
                        // For other shapes the selection marker is drawn unscaled and at its own
                        // position, not at the point.
                        selectionGeom = this.SelectedMarker.Geometry.CloneCurrentValue();
                    }
                    
                    this.SelectionGeometryGroup.GeometryGroup.Children.Add(selectionGeom);
                }

                // Expand contents for future auto-ranging.
                this.Bounds = DataRect.Union(this.Bounds, renderPoint.BoundsRect);
            }
        }

        private void DrawGeometry(DrawingContext dc)
        {
            if (dc == null)
            {
                throw new ArgumentNullException(nameof(dc));
            }

            // Only buckets that were created are drawn; empty buckets stay at their default value.
            var existingGeometries = this.Geometries.Where(g => g.GeometryGroup != null).ToArray();
            foreach (GeometryWithFill gmb in existingGeometries)
            {
                dc.DrawGeometry(gmb.Fill, this.ReferenceMarker.Pen, gmb.GeometryGroup);
            }

            if (this.SelectedMarker.Geometry != null)
            {
                dc.DrawGeometry(this.SelectedMarker.Fill, this.SelectedMarker.Pen, this.SelectionGeometryGroup.GeometryGroup);
            }
        }

        /// <summary>
        /// Returns null for shapes other than a rectangle or an ellipse.
        /// </summary>
        private static Geometry CreateGeometryMarker(Geometry markerGeometry, MarkerPointRenderInfo renderPoint, double sizeBoost)
        {
            Geometry resultGeom = null;

            // Rectangular marker point.
            if (markerGeometry is RectangleGeometry)
            {
                var pmd = new SizeBoostedGeometryParams(renderPoint.BoundsRect.ToRect(), sizeBoost);
                var rect = new Rect(
                    renderPoint.ScreenPoint.X - pmd.NewHalfWidth,
                    renderPoint.ScreenPoint.Y - pmd.NewHalfHeight,
                    pmd.NewMarkerWidth,
                    pmd.NewMarkerHeight);
                resultGeom = new RectangleGeometry(rect);
            }

            // Circular marker point.
            if (markerGeometry is EllipseGeometry ellipseGeom)
            {
                resultGeom = new EllipseGeometry(
                    renderPoint.ScreenPoint,
                    ellipseGeom.RadiusX + sizeBoost,
                    ellipseGeom.RadiusY + sizeBoost);
            }

            return resultGeom;
        }

        /// <param name="renderPoint">A point information to be rendered.</param>
        /// <param name="markerGeometry">The geometry of the reference marker.</param>
        /// <param name="selectionMarkerProvided">Whether a separate selection marker is drawn.</param>
        /// <param name="sizeBoost">The amount by which the marker is enlarged.</param>
        private static PathFigureCollection DrawMarkerGeometry(
            MarkerPointRenderInfo renderPoint,
            Geometry markerGeometry,
            bool selectionMarkerProvided,
            double sizeBoost)
        {
            var pmd = new SizeBoostedGeometryParams(renderPoint.BoundsRect.ToRect(), sizeBoost);

            return DrawGeometry(
                pmd.NewHalfWidth,
                pmd.NewHalfHeight,
                renderPoint.ScreenPoint.X,
                renderPoint.ScreenPoint.Y,
                markerGeometry,
                renderPoint.IsSelected && !selectionMarkerProvided);
        }

        /// <param name="renderPoint">A point information to be rendered.</param>
        /// <param name="selectionGeometry">The geometry of the selection marker.</param>
        /// <param name="sizeBoost">The amount by which the marker is enlarged.</param>
        private static PathFigureCollection DrawSelectionGeometry(MarkerPointRenderInfo renderPoint, Geometry selectionGeometry, double sizeBoost)
        {
            // The bounds come from the selection geometry's size, not the data marker size, so the
            // selection outline can be larger.
            Size markerSize = GetMarkerSizeFromKnownGeometry(selectionGeometry);
            var bounds = new Rect(
                renderPoint.BoundsRect.XMin - (markerSize.Width * 0.5),
                renderPoint.BoundsRect.YMin - (markerSize.Height * 0.5),
                markerSize.Width,
                markerSize.Height);
            var pmd = new SizeBoostedGeometryParams(bounds, sizeBoost);

            return DrawGeometry(
                    pmd.NewHalfWidth,
                    pmd.NewHalfHeight,
                    renderPoint.ScreenPoint.X,
                    renderPoint.ScreenPoint.Y,
                    selectionGeometry,
                    isSelected: true);
        }

        /// <summary>
        /// Unknown shapes default to 5 by 5. For a rectangle its width and height are used as its size.
        /// </summary>
        private static Size GetMarkerSizeFromKnownGeometry(Geometry geometry)
        {
            var defaultMarkerSize = new Size(5.0, 5.0);
            if (geometry is RectangleGeometry g)
            {
                defaultMarkerSize.Width = g.Rect.Width;
                defaultMarkerSize.Height = g.Rect.Height;
                return defaultMarkerSize;
            }

            if (geometry is EllipseGeometry eg)
            {
                defaultMarkerSize.Width = eg.RadiusX;
                defaultMarkerSize.Height = eg.RadiusY;
                return defaultMarkerSize;
            }

            return defaultMarkerSize;
        }

        private static PathFigureCollection DrawGeometry(
            double halfWidth,
            double halfHeight,
            double x,
            double y,
            Geometry geometry,
            bool isSelected)
        {
            var samplePathCollection = new PathFigureCollection();

            if (geometry is RectangleGeometry)
            {
                DrawRectangle(samplePathCollection, halfWidth, halfHeight, x, y, isSelected);
            }

            if (geometry is EllipseGeometry)
            {
                DrawEllipse(samplePathCollection, halfWidth, halfHeight, x, y, isSelected);
            }

            return samplePathCollection;
        }

        private static void DrawEllipse(
            PathFigureCollection samplePathCollection,
            double halfWidth,
            double halfHeight,
            double x,
            double y,
            bool isSelected)
        {
            // The control points lie at (√2 − 1) of the half size, about 0.414, so four cubic
            // Bézier segments approximate the ellipse.
            double offsetX = halfWidth * CirclePointRatio;
            double offsetY = halfHeight * CirclePointRatio;

            double xA = x - halfWidth;
            double xB = x - offsetX;
            double xC = x;
            double xD = x + offsetX;
            double xE = x + halfWidth;
            double yA = y - halfHeight;
            double yB = y - offsetY;
            double yC = y;
            double yD = y + offsetY;
            double yE = y + halfHeight;

            var segments = new BezierSegment[4]
            {
                    new BezierSegment(new Point(xD, yA), new Point(xE, yB), new Point(xE, yC), isSelected),
                    new BezierSegment(new Point(xE, yD), new Point(xD, yE), new Point(xC, yE), isSelected),
                    new BezierSegment(new Point(xB, yE), new Point(xA, yD), new Point(xA, yC), isSelected),
                    new BezierSegment(new Point(xA, yB), new Point(xB, yA), new Point(xC, yA), isSelected),
            };

            // The figure starts at the top centre, which is the end point of the last segment, and
            // is closed.
            samplePathCollection.Add(new PathFigure(new Point(xC, yA), segments, true));
        }

        private static void DrawRectangle(
            PathFigureCollection samplePathCollection,
            double halfWidth,
            double halfHeight,
            double x,
            double y,
            bool isSelected)
        {
            double xMin = x - halfWidth;
            double xMax = x + halfWidth;
            double yMin = y - halfHeight;
            double yMax = y + halfHeight;
            var topLeft = new Point(xMin, yMin);
            var topRight = new Point(xMax, yMin);
            var botRight = new Point(xMax, yMax);
            var botLeft = new Point(xMin, yMax);

            var lineSegments = new LineSegment[4]
            {
                    new LineSegment(topLeft, isSelected),
                    new LineSegment(topRight, isSelected),
                    new LineSegment(botRight, isSelected),
                    new LineSegment(botLeft, isSelected)
            };

            samplePathCollection.Add(new PathFigure(topLeft, lineSegments, true));
        }

        internal static void Shade(SolidColorBrush fill, int overlapCount)
        {
            double colourRange = Math.Max(Math.Max(fill.Color.R, fill.Color.G), fill.Color.B);
            // Step per overlap is the brightest channel divided by 9, rounded up. For example, a
            // maximum channel of 200 gives a step of 23, so count 9 subtracts 207 and clamps that
            // channel to 0.
            double overlapShadeDelta = Math.Ceiling(colourRange / (OverlapSaturationCount - 1));
            double overlapDelta = overlapShadeDelta * overlapCount;

            var shadedColor = new Color
            {
                R = (byte)Math.Max(0.0, fill.Color.R - overlapDelta),
                G = (byte)Math.Max(0.0, fill.Color.G - overlapDelta),
                B = (byte)Math.Max(0.0, fill.Color.B - overlapDelta),
                A = fill.Color.A
            };

            fill.Color = shadedColor;
            // Frozen after shading, so the brush can no longer be modified.
            fill.Freeze();
        }

        internal static int GetBrushIndex(int overlapCount)
        {
            // Counts above 9 share the darkest bucket.
            return Math.Min(OverlapSaturationCount - 1, overlapCount);
        }

        /// <summary>
        /// This is √2 − 1, the Bézier control-point ratio for approximating a circle.
        /// </summary>
        private static readonly double CirclePointRatio = 1 * (Math.Sqrt(2) - 1);
    }
}
