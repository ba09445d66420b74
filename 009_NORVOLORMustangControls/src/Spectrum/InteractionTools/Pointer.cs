/*
 * Extends pan and zoom with selection and dragging of peak labels and annotations. A left press
 * first offers the point to the viewer's annotation selection, then hit-tests for a label. Only a
 * press on the label that is already selected starts a label drag; anything else falls through to
 * panning. A release that moved no more than the drag tolerance from the press selects the label
 * under it, or clears the selection if there is none.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using NORVOLOR.Remote.Controls;

namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools;

public class Pointer : PanZoomTool
{
	/// <summary>
	/// The largest press-to-release distance still treated as a click. A movement of (5, 6) gives
	/// about 7.8 and selects; (6, 6) gives about 8.5 and does not.
	/// </summary>
	private double viewDragTolerance = 8.0;

	private Point viewDragStartPosition;

	private Vector viewDragOffset;

	/// <summary>
	/// The label being moved. It is non-null only between a press on the selected label and the
	/// following release.
	/// </summary>
	private SpectrumLabelView draggingLabelView;

	private SpectrumLabelView selectedLabelView;

	private Point startPosition;

	/// <summary>
	/// The label offset at the press. Each move sets Offset to this value plus the total movement
	/// since the press, rather than adding per-move steps.
	/// </summary>
	private Vector startOffset;

	protected override void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		ISpectrumViewer spectrumViewer = base.SpectrumViewer;
		if (spectrumViewer == null)
		{
			return;
		}
		Point position = e.GetPosition((IInputElement)spectrumViewer);
		viewDragStartPosition = position;
		viewDragOffset = new Vector(0.0, 0.0);
		// When an annotation takes the click, any selected label is deselected and panning does
		// not start.
		if (spectrumViewer.SelectAnnotation(position))
		{
			if (selectedLabelView != null)
			{
				selectedLabelView.IsSelected = false;
				selectedLabelView = null;
				draggingLabelView = null;
			}
			e.Handled = true;
			return;
		}
		SpectrumLabelView peakLabelAtPosition = GetPeakLabelAtPosition(spectrumViewer, position);
		if (peakLabelAtPosition != null)
		{
			if (selectedLabelView != null)
			{
				if (selectedLabelView.Equals(peakLabelAtPosition))
				{
					draggingLabelView = peakLabelAtPosition;
					startPosition = position;
					startOffset = draggingLabelView.Offset;
					CaptureMouse();
					e.Handled = true;
				}
				else
				{
					draggingLabelView = null;
				}
			}
		}
		else
		{
			draggingLabelView = null;
		}
		if (draggingLabelView == null)
		{
			base.OnMouseLeftButtonDown(sender, e);
		}
	}

	/// <summary>
	/// Returns the first label hit at the point, taking the child when a label chrome is hit.
	/// Returns null if the viewer is not a Visual or nothing matches.
	/// </summary>
	private static SpectrumLabelView GetPeakLabelAtPosition(ISpectrumViewer viewer, Point mousePosition)
	{
		Visual visual = viewer as Visual;
		if (visual == null)
		{
			return null;
		}
		SpectrumLabelView labelView = null;
		HitTestResultCallback callback = delegate(HitTestResult result)
		{
			labelView = result.VisualHit as SpectrumLabelView;
			if (result.VisualHit is SpectrumLabelChrome spectrumLabelChrome)
			{
				labelView = spectrumLabelChrome.Child as SpectrumLabelView;
			}
			return (labelView != null) ? HitTestResultBehavior.Stop : HitTestResultBehavior.Continue;
		};
		VisualTreeHelper.HitTest(visual, null, callback, new PointHitTestParameters(mousePosition));
		return labelView;
	}

	public override void Reset()
	{
		base.Reset();
		if (selectedLabelView != null)
		{
			selectedLabelView.IsSelected = false;
		}
		selectedLabelView = null;
	}

	public override void OnMouseMove(object sender, MouseEventArgs e)
	{
		ISpectrumViewer spectrumViewer = base.SpectrumViewer;
		if (spectrumViewer == null)
		{
			return;
		}
		Point position = e.GetPosition((IInputElement)spectrumViewer);
		// Updated on every move, whether or not a button is held. The press resets it to zero.
		viewDragOffset = position - viewDragStartPosition;
		// Shows the Hand cursor over anything draggable or selectable; otherwise the inherited
		// cursor rule applies.
		if (draggingLabelView != null || GetPeakLabelAtPosition(spectrumViewer, position) != null || spectrumViewer.CanSelectAnnotation(position))
		{
			base.Cursor = Cursors.Hand;
		}
		else
		{
			UpdateCursor();
		}
		if (draggingLabelView != null)
		{
			Vector vector = position - startPosition;
			draggingLabelView.Offset = startOffset + vector;
			e.Handled = true;
		}
		else
		{
			base.OnMouseMove(sender, e);
		}
	}

	protected override void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		// The inherited release runs only when no label was dragged, but capture is released below
		// in every case where a viewer exists.
		if (draggingLabelView == null)
		{
			base.OnMouseLeftButtonUp(sender, e);
		}
		ISpectrumViewer spectrumViewer = base.SpectrumViewer;
		if (spectrumViewer != null)
		{
			Point position = e.GetPosition((IInputElement)spectrumViewer);
			SpectrumLabelView peakLabelAtPosition = GetPeakLabelAtPosition(spectrumViewer, position);
			if (Math.Sqrt(Math.Pow(viewDragOffset.X, 2.0) + Math.Pow(viewDragOffset.Y, 2.0)) <= viewDragTolerance)
			{
				if (selectedLabelView != null)
				{
					selectedLabelView.IsSelected = false;
					selectedLabelView = null;
				}
				if (peakLabelAtPosition != null)
				{
					selectedLabelView = peakLabelAtPosition;
					selectedLabelView.IsSelected = true;
				}
			}
			draggingLabelView = null;
			ReleaseMouse();
			e.Handled = true;
		}
	}
}
