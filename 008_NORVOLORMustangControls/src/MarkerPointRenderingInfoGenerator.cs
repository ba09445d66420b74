namespace NORVOLOR.Mustang.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Microsoft.Research.DynamicDataDisplay;

    /// <summary>
    /// Build <see cref="MarkerPointRenderInfo"/> objects from a <see cref="IPointSelectionEnumerator"/> for a particular viewport.
    /// </summary>
    internal class MarkerPointRenderingInfoGenerator
    {
        public MarkerPointRenderingInfoGenerator(MaxMinPlotValueXY maxMinPlotValueXy, Viewport2D viewport, Size markerSize, bool calculateAllContentBounds)
        {
            this.MaxMinPlotValueXy = maxMinPlotValueXy;
            this.Viewport = viewport;
            this.MarkerSize = markerSize;
            this.CalculateAllContentBounds = calculateAllContentBounds;
        }

        public MaxMinPlotValueXY MaxMinPlotValueXy { get; }

        /// <summary>
        /// The Viewport determines the co-ordinate transform for tests and also limits the output.
        /// </summary>
        public Viewport2D Viewport { get; }

        /// <summary>
        /// The bounds are the maximum bounding box that is set to the size of our point markers.
        /// </summary>
        public Size MarkerSize { get; }

        /// <summary>
        /// Controls whether or not the overall bounds of all of the source points are calculated
        /// while the rendering information is generated.
        /// </summary>
        public bool CalculateAllContentBounds { get; }

        /// <summary>
        /// Creates a collection of <see cref="MarkerPointRenderInfo"/> objects that carry all that is necessary to render the points
        /// on screen. Where points are selected, that is noted. Only points inside the viewport output are returned.
        /// </summary>
        /// <param name="pointProvider">Provides an enumeration of all the points from the source object.</param>
        /// <returns>A multi-dimensional array of MarkerPointRenderInfo. 
        /// Each outer element corresponds to a column of points on screen (there are at least as many of these as pixels wide on the Viewport.Output).
        /// A column of points is a collection of points whose screen position lies between two integer pixel positions.
        /// The inner element corresponds to the points in that column.</returns> 
        public IEnumerable<IEnumerable<MarkerPointRenderInfo>> GenerateRenderingInfoForMarkerPoints(IPointSelectionEnumerator pointProvider)
        {
            if (pointProvider == null)
            {
                throw new ArgumentNullException(nameof(pointProvider));
            }

            var point = new Point();
            // One slot per whole pixel of output width. Slots stay null for empty columns, which
            // the renderer skips.
            var renderingInfosForMarkerPoints = new List<MarkerPointRenderInfo>[this.GetTruncatedViewportWidth()];
            while (pointProvider.MoveNext())
            {
                pointProvider.GetCurrent(ref point);
                // Bounds are taken from all source points, including those outside the viewport.
                if (this.CalculateAllContentBounds)
                {
                    this.MaxMinPlotValueXy.CompareSetWidth(point.X);
                    this.MaxMinPlotValueXy.CompareSetHeight(point.Y);
                }

                Point screenPoint = this.Viewport.Transform.DataToScreen(point);
                // Points outside the output rectangle are dropped and never get a screen position
                // recorded.
                if (this.Viewport.Output.Contains(screenPoint))
                {
                    pointProvider.AddScreenPosition(screenPoint);
                    bool isSelected = pointProvider.CurrentPointIsSelected();
                    int columnIndex = this.GetColumnIndex(screenPoint);
                    List<MarkerPointRenderInfo> collection = renderingInfosForMarkerPoints[columnIndex];
                    if (collection == null)
                    {
                        collection = new List<MarkerPointRenderInfo>();
                        renderingInfosForMarkerPoints[columnIndex] = collection;
                    }

                    collection.Add(new MarkerPointRenderInfo(screenPoint, isSelected, this.MarkerSize));
                }
            }

            return renderingInfosForMarkerPoints;
        }

        /// <summary>
        /// Calculate the width of the Viewport.Output for the purpose of transforming screen coordinates to a column.
        /// </summary>
        /// <returns>The whole pixel width of the Viewport output.</returns>
        private int GetTruncatedViewportWidth()
        {
            // An output narrower than one pixel still gives a single column.
            return Math.Max(1, (int)Math.Truncate(this.Viewport.Output.Width));
        }

        /// <summary>
        /// Transforms the screen coordinate into a grouping column.
        /// The Viewport.Output width is divided by the truncated width of the output to give a column
        /// width as a double value. The horizontal screen position of the point relative to the left border
        /// of the output gives a double amount of column widths that the point lies to the right of the
        /// output left border. This double amount is cast to an int, then compared with
        /// the total count of columns (pixel wide Output) to make sure the
        /// maximum index is valid.
        /// </summary>
        /// <param name="screenPoint">The screen position of the point (inside Viewport.Output).</param>
        /// <returns>The index of the column the point lies within.</returns>
        private int GetColumnIndex(Point screenPoint)
        {
            // Columns are slightly wider than one pixel when the width is fractional. For example,
            // a width of 100.5 gives 100 columns of 1.005 pixels each.
            double actualViewportPixelWidth = this.Viewport.Output.Width / this.GetTruncatedViewportWidth();
            var columnIndex = (int)((screenPoint.X - this.Viewport.Output.X) / actualViewportPixelWidth);
            // Clamps a point on the right edge, where the index equals the width, into the last
            // column.
            return Math.Max(0, Math.Min(this.GetTruncatedViewportWidth() - 1, columnIndex));
        }
    }
}
