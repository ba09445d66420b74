/*
 * Pointer tool for the Hough viewer. It publishes the image position under the mouse as
 * HoveredHoughCoordinate, clears it to null outside the image or when the pointer leaves, and
 * shows a cross cursor inside the image. Each handler first checks that a display image exists and
 * that the point lies strictly inside the viewer's image rectangle.
 */
using log4net;
using NORVOLOR.Mustang.Controls.ImageViewers.EditorTools;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Hough.EditorTools;

public class HoughPointerTool : EditorTool
{
	private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	/// <inheritdoc/>
	public override void MouseMove(MouseEventArgs e)
	{
		if (ImageViewer is not HoughImageViewer viewer)
		{
			return;
		}

		if (viewer.DisplayImage is null)
		{
			viewer.HoveredHoughCoordinate = null;

			return;
		}

		var p = GetTransformedPosition(e.GetPosition(EditorVisual));
		if (IsPointWithinImageRegion(p))
		{
			viewer.HoveredHoughCoordinate = p;
		}
		else
		{
			viewer.HoveredHoughCoordinate = null;
		}
	}

	/// <inheritdoc />
	public override void MouseDown(MouseButtonEventArgs e)
	{
		if (ImageViewer is null || ImageViewer.DisplayImage is null)
		{
			return;
		}

		var point = GetTransformedPosition(e.GetPosition(EditorVisual));
		if (!IsPointWithinImageRegion(point))
		{
			return;
		}

		// Clicks inside the image are only logged.
		Log.DebugFormat("MouseDown {0}", point);
	}

	/// <inheritdoc />
	public override void MouseLeave(MouseEventArgs e)
	{
		if (ImageViewer is HoughImageViewer viewer)
		{
			viewer.HoveredHoughCoordinate = null;
		}

		base.MouseLeave(e);
	}

	/// <inheritdoc />
	public override void OnQueryCursor(QueryCursorEventArgs e)
	{
		if (ImageViewer is null || ImageViewer.DisplayImage is null)
		{
			e.Cursor = Cursors.Arrow;
		}
		else
		{
			var p = GetTransformedPosition(e.GetPosition(EditorVisual));
			if (!IsPointWithinImageRegion(p))
			{
				e.Cursor = Cursors.Arrow;
			}
			else
			{
				e.Cursor = Cursors.Cross;
			}
		}

		// Marking the event handled keeps the cursor chosen here.
		e.Handled = true;
	}

	private Rect GetImageBoundingBox()
	{
		if (ImageViewer is null || ImageViewer.DisplayImage is null)
		{
			return Rect.Empty;
		}

		return (Rect)ImageViewer.GetValue(ImageViewer.ImageRectangleProperty);
	}

	private bool IsPointWithinImageRegion(in Point point)
	{
		var bbox = GetImageBoundingBox();
		if (bbox.IsEmpty)
		{
			return false;
		}

		// Rect.Contains includes the edges, so the checks below reject points that lie exactly on
		// one. Because double.Epsilon is the smallest positive double, each test is an exact
		// equality: in a bbox spanning X 0..100, X = 100 passes Contains but is rejected.
		if (bbox.Contains(point))
		{
			if (Math.Abs(bbox.Left - point.X) < double.Epsilon)
			{
				return false;
			}

			if (Math.Abs(bbox.Right - point.X) < double.Epsilon)
			{
				return false;
			}

			if (Math.Abs(bbox.Top - point.Y) < double.Epsilon)
			{
				return false;
			}

			if (Math.Abs(bbox.Bottom - point.Y) < double.Epsilon)
			{
				return false;
			}

			return true;
		}

		return false;
	}
}
