/*
 * Draws a scatter of geometric point markers on a DynamicDataDisplay plotter, with a separate
 * marker for selected points, and then sets the chart's content bounds. Each render clones the
 * marker and gets grouped render info from MarkerPointRenderingInfoGenerator over the data
 * source's enumerator. It passes that info to MarkerPointRenderer with the merging and sampling
 * options, and finally picks bounds. The maxMinAllPoints instance is handed to each generator and
 * read back by SetContentBounds, so bounds are chosen only after the render info is produced.
 */
using System.Windows;
using System.Collections.Generic;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls
{
	public class SelectableMarkerPointsGraph : MarkerPointsGraph
	{
		/// <summary>
		/// One instance for the graph's lifetime, shared with every generator and turned into a
		/// rect by SetContentBounds when calculated bounds are on.
		/// </summary>
		private MaxMinPlotValueXY maxMinAllPoints = ( new MaxMinPlotValueXY() );

		public static readonly DependencyProperty SelectionMarkerProperty = DependencyProperty.Register( // The marker for the selection
			"SelectionMarker",
			typeof( GeometricPointMarker ),
			typeof( SelectableMarkerPointsGraph ),
			new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsRender ) );

		public static readonly DependencyProperty PersistedContentBoundsProperty = DependencyProperty.Register( // caches the calculated content bounds
			"PersistedContentBounds",
			typeof( DataRect ),
			typeof( SelectableMarkerPointsGraph ),
			new FrameworkPropertyMetadata( DataRect.Empty ) );

		public static readonly DependencyProperty SetCalculatedContentBoundsProperty = DependencyProperty.Register( // when set to true, the graph sets its content bounds according to the minimum and maximum
			"SetCalculatedContentBounds",                                                                           // values of the current data source. If set to false, PersistedContentBounds is used.
			typeof( bool ),
			typeof( SelectableMarkerPointsGraph ),
			new FrameworkPropertyMetadata( false, FrameworkPropertyMetadataOptions.AffectsRender ) );

		/// <summary>
		/// Dependency property backed property which defines whether both axes are scaled equally.
		/// </summary>
		public static readonly DependencyProperty AxisScaleEquallyProperty =
			DependencyProperty.Register("AxisScaleEqually", typeof(bool), typeof(SelectableMarkerPointsGraph),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Dependency property backed property which defines how overlapping points are merged together.
		/// </summary>
		public static readonly DependencyProperty MergingModeProperty =
			DependencyProperty.Register("MergingMode", typeof(MarkerPointsGraphMergingMode), typeof(SelectableMarkerPointsGraph),
				new FrameworkPropertyMetadata(MarkerPointsGraphMergingMode.None, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Dependency property backed property which defines whether geometries should be sampled or not.
		/// </summary>
		public static readonly DependencyProperty SampleGeometriesProperty =
			DependencyProperty.Register("SampleGeometries", typeof(bool), typeof(SelectableMarkerPointsGraph),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

		public SelectableMarkerPointsGraph()
		{
		}

		public SelectableMarkerPointsGraph( IPointDataSource dataSource ) : base( dataSource )
		{
		}

		/// <summary>
		/// Gets or sets the marker representing the a selection.
		/// </summary>
		/// <value>The marker.</value>
		public GeometricPointMarker SelectionMarker
		{
			get { return (GeometricPointMarker)GetValue( SelectionMarkerProperty ); }
			set { SetValue( SelectionMarkerProperty, value ); }
		}

		public DataRect PersistedContentBounds
		{
			get { return (DataRect)GetValue( PersistedContentBoundsProperty ); }
			set { SetValue( PersistedContentBoundsProperty, value ); }
		}

		public bool SetCalculatedContentBounds
		{
			get { return (bool)GetValue( SetCalculatedContentBoundsProperty ); }
			set { SetValue( SetCalculatedContentBoundsProperty, value ); }
		}

		/// <summary>
		/// Gets or sets whether both axes are scaled equally.
		/// </summary>
		public bool AxisScaleEqually
		{
			get { return (bool)GetValue(AxisScaleEquallyProperty); }
			set { SetValue(AxisScaleEquallyProperty, value); }
		}

		/// <summary>
		/// Gets or sets the object which defines how merging of points works. Use MergingMode.None for no merging.
		/// </summary>
		public MarkerPointsGraphMergingMode MergingMode
		{
			get { return (MarkerPointsGraphMergingMode)GetValue(MergingModeProperty); }
			set { SetValue(MergingModeProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether geometries should be sampled or not.
		/// </summary>
		public bool SampleGeometries
		{
			get { return (bool)GetValue(SampleGeometriesProperty); }
			set { SetValue(SampleGeometriesProperty, value); }
		}

		private bool ShouldSkipRender()
		{
			// Renders nothing without a data source, without a GeometricPointMarker (the casts
			// below need one), or when the output width truncates to zero or less; e.g. a width of
			// 0.6 becomes 0 and skips.
			return DataSource == null || !(Marker is GeometricPointMarker) || (int)Viewport.Output.Width <= 0;
		}

		protected override void OnRenderCore( DrawingContext dc, RenderState state )
		{
			if ( ShouldSkipRender() )
			{
				return;
			}

			// The clone's geometry bounds give the reference marker size, and the same clone is
			// the normal marker the renderer draws with.
			GeometricPointMarker referenceMarker = ( (GeometricPointMarker)Marker ).Clone();
			IEnumerable<IEnumerable<MarkerPointRenderInfo>> renderingInfoForMarkerPoints = GetRenderingInfoForMarkerPoints( referenceMarker );
			RenderGraph( dc, renderingInfoForMarkerPoints, referenceMarker );
			SetContentBounds();
		}

		private IEnumerable<IEnumerable<MarkerPointRenderInfo>> GetRenderingInfoForMarkerPoints(GeometricPointMarker referenceMarker)
		{
			// The 'as' cast gives null if the enumerator is not an IPointSelectionEnumerator; a
			// using block accepts null and then disposes nothing.
			var enumerator = DataSource.GetEnumerator(GetContext()) as IPointSelectionEnumerator;

			var referenceMarkerSize = new Size(referenceMarker.Geometry.Bounds.Width, referenceMarker.Geometry.Bounds.Height);

			using (enumerator)
			{
				var renderPointGenerator = new MarkerPointRenderingInfoGenerator(
					maxMinAllPoints,
					Viewport,
					referenceMarkerSize,
					SetCalculatedContentBounds);

				return renderPointGenerator.GenerateRenderingInfoForMarkerPoints(enumerator);
			}
		}

		private void RenderGraph(DrawingContext drawingContext, IEnumerable<IEnumerable<MarkerPointRenderInfo>> renderingInfoForMarkerPoints, GeometricPointMarker referenceMarker)
		{
			// SelectionMarker may be null; the null-conditional then passes null to the renderer
			// instead of a clone.
			var markerPointRenderer = new MarkerPointRenderer(referenceMarker, SelectionMarker?.Clone(), MergingMode, SampleGeometries);
			markerPointRenderer.Render(drawingContext, renderingInfoForMarkerPoints);
		}

		private void SetContentBounds()
		{
			// Non-empty persisted bounds always win; otherwise the min/max rect is used when
			// SetCalculatedContentBounds is true, else DataRect.Empty. Content bounds change only
			// if the chosen rect passes IsFiniteRect, so otherwise they are left as they were.
			DataRect bounds = PersistedContentBounds.IsEmpty ? ( SetCalculatedContentBounds ? (DataRect)maxMinAllPoints.ToRect() : DataRect.Empty ) : PersistedContentBounds;

			if (IsFiniteRect(bounds))
			{
				if (AxisScaleEqually)
				{
					AdjustBoundsForEqualAxesScaling(ref bounds);
				}

				Viewport2D.SetContentBounds(this, bounds);
			}
		}

		private static bool IsFiniteRect(DataRect rect)
		{
			// Usable only when both width and height are non-zero and not infinite.
			return rect.Width != 0 && !double.IsInfinity(rect.Width) && rect.Height != 0 && !double.IsInfinity(rect.Height);
		}

		/// <summary>
		/// Widens the bounds so one data unit covers the same number of pixels on both axes,
		/// keeping the data centred. For example, bounds (0,0,2,2) on an 800×400 output give width
		/// and height 2 and dx 0. The ratio of 2 then makes width 4 and dx 1, so dx becomes -1.
		/// factorX is 2 and factorY is 1, so factor 1 changes nothing and the result is (-1,0,4,2),
		/// which is 200 pixels per unit on each axis.
		/// </summary>
		private void AdjustBoundsForEqualAxesScaling(ref DataRect bounds)
		{
			double width, height;
			double dx = 0, dy = 0;
			if (bounds.Width > bounds.Height)
			{
				width = bounds.Width;
				height = bounds.Width;

				dy = (height - bounds.Height) / 2;
			}
			else
			{
				width = bounds.Height;
				height = bounds.Height;

				dx = (width - bounds.Width) / 2;
			}

			// Output width over height in screen units; the wider screen side gets extra data
			// range, added half on each side through dx or dy.
			var ratio = Plotter2D.Viewport.Output.Width / Plotter2D.Viewport.Output.Height;
			if (ratio > 1)
			{
				dx += (width * ratio - width) / 2;
				width *= ratio;
			}
			else
			{
				dy += (height / ratio - height) / 2;
				height /= ratio;
			}

			dx = bounds.XMin - dx;
			dy = bounds.YMin - dy;

			// Dividing by the smaller growth factor shrinks the rect back around its centre as far
			// as both axes still cover the original bounds; with factor 1 nothing shrinks.
			var factorX = (bounds.Width != 0) ? width / bounds.Width : 1.0;
			var factorY = (bounds.Height != 0) ? height / bounds.Height : 1.0;
			double rr = factorX < factorY ? factorX : factorY;

			double factor = rr;
			factor = rr;

			dx -= ((width / factor - width) / 2);
			dy -= ((height / factor - height) / 2);
			width /= factor;
			height /= factor;

			bounds = (DataRect)new Rect(dx, dy, width, height);
		}
	}
}
