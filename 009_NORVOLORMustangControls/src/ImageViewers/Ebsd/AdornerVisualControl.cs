/*
 * Draws keyed geometries as separate DrawingVisual children and reports which keys lie under a
 * point. DrawGeometry stores each geometry with its brush, pen and key and renders it at once.
 * When Transform changes, or a mutable transform raises Changed, every visual is cleared and the
 * stored list is redrawn. HitTest maps the visuals it hits back to their keys.
 */
using NORVOLOR.Mustang.Controls.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Ebsd;

public class AdornerVisualControl : FrameworkElement
{
	#region GeometryInfo

	private sealed class GeometryInfo
	{
		public Geometry Geometry { get; set; }
		public Brush Brush { get; set; }
		public Pen Pen { get; set; }
		public string Key { get; set; }
	}

	#endregion

	#region Dependency Properties

	public static readonly DependencyProperty TransformProperty = DrawingSurface.TransformProperty
		.AddOwner(typeof(AdornerVisualControl),
			new FrameworkPropertyMetadata(OnTransformChanged));

	public Transform Transform
	{
		get => (Transform)GetValue(TransformProperty);
		set => SetValue(TransformProperty, value);
	}

	#endregion

	private readonly VisualCollection visuals;
	/// <summary>
	/// Maps each key to the visual drawn for it; keys must be unique, because Dictionary.Add throws
	/// on a duplicate.
	/// </summary>
	private readonly Dictionary<string, Visual> visualKeys;
	/// <summary>
	/// Holds every geometry drawn since the last ClearVisuals, so that UpdateDrawing can redraw
	/// them all under a new transform.
	/// </summary>
	private readonly List<GeometryInfo> geometries;
	private readonly List<DrawingVisual> hits = [];

	public AdornerVisualControl()
	{
		visuals = new VisualCollection(this);
		visualKeys = [];
		geometries = [];
	}

	protected override int VisualChildrenCount => visuals.Count;

	protected override Visual GetVisualChild(int index)
	{
		return visuals[index];
	}

	public void DrawGeometry(Brush brush, Pen pen, Geometry geometry, string key)
	{
		var info = new GeometryInfo
		{
			Geometry = geometry,
			Brush = brush,
			Pen = pen,
			Key = key
		};
		geometries.Add(info);
		DrawGeometry(info);
	}

	private void DrawGeometry(GeometryInfo info)
	{
		var visual = new DrawingVisual();
		var drawingContext = visual.RenderOpen();
		// The current Transform is set on the caller's geometry. Clone then copies the geometry
		// with that transform and Freeze fixes the copy, so later transform changes show only
		// after a redraw.
		info.Geometry.Transform = Transform;
		var geometry = info.Geometry.Clone();
		geometry.Freeze();
		drawingContext.DrawGeometry(info.Brush, info.Pen, geometry);
		drawingContext.Close();
		visuals.Add(visual);
		visualKeys.Add(info.Key, visual);
	}

	private void UpdateDrawing()
	{
		visuals.Clear();
		visualKeys.Clear();
		foreach (var info in geometries)
		{
			DrawGeometry(info);
		}
	}

	public void ClearVisuals()
	{
		visuals.Clear();
		visualKeys.Clear();
		geometries.Clear();
	}

	public string HitTest(Point point)
	{
		// Returns the first key found with a 0.02 probe, or null when nothing is hit.
		return HitTest(point, 0.02)?.FirstOrDefault();
	}

	public string[] HitTest(Point point, double tolerance)
	{
		// The probe is a circle of radius tolerance around point and gets the same Transform as
		// the drawn geometries, so point and tolerance are in untransformed geometry units.
		var parameter = new GeometryHitTestParameters(new EllipseGeometry(point, tolerance, tolerance)
		{
			Transform = Transform
		});
		HitTestResultCallback callback = HitTestCallback;
		hits.Clear();
		VisualTreeHelper.HitTest(this, null, callback, parameter);
		var results = new List<string>();
		foreach (var hit in hits)
		{
			if (visualKeys.ContainsValue(hit))
			{
				foreach (var pair in visualKeys)
				{
					if (ReferenceEquals(pair.Value, hit))
					{
						results.Add(pair.Key);
					}
				}
			}
		}

		return results.ToArray();
	}

	private HitTestResultBehavior HitTestCallback(HitTestResult result)
	{
		var geometry = result as GeometryHitTestResult;
		// Only visuals whose drawing actually intersects the probe are kept; returning Continue
		// collects every overlapping visual, not just the first.
		if (result.VisualHit is DrawingVisual visual && geometry.IntersectionDetail != IntersectionDetail.Empty)
		{
			hits.Add(visual);
		}

		return HitTestResultBehavior.Continue;
	}

	private static void OnTransformChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
	{
		if (obj is AdornerVisualControl container)
		{
			container.OnTransformChanged();
		}
	}

	private void OnTransformChanged()
	{
		// A mutable transform can be edited in place, so its Changed event also triggers a redraw.
		if (Transform != null && !Transform.IsFrozen)
		{
			Transform.Changed += OnTransformChanged;
		}

		UpdateDrawing();
	}

	private void OnTransformChanged(object? sender, EventArgs e)
	{
		UpdateDrawing();
	}
}
