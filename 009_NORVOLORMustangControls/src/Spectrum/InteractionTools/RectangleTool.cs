/*
 * Draws rectangle annotations on a spectrum by dragging. A left press, when annotations may be
 * added, creates an annotation at the press point with zero size. It styles it from the microscope
 * viewer defaults, adds it to the viewer's user annotations and captures the mouse. Moves resize
 * it between the press point and the current point in data units, and the release ends the drag
 * and finishes the annotation. A right press or Escape cancels it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using NORVOLOR.Mustang.Controls.ImageViewers.Microscope;
using NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools;

public class RectangleTool : AnnotationTool
{
	private RectangleAnnotation annotation;

	/// <summary>
	/// The press point in pixels relative to the graph region. It is converted through the current
	/// axes on every move.
	/// </summary>
	private Point startPosition;

	private Point endPosition;

	protected override void SubscribeToViewerEvents()
	{
		base.SubscribeToViewerEvents();
		ISpectrumViewer spectrumViewer = base.SpectrumViewer;
		if (spectrumViewer != null)
		{
			spectrumViewer.MouseLeftButtonDown += OnMouseLeftButtonDown;
			spectrumViewer.MouseLeftButtonUp += OnMouseLeftButtonUp;
			spectrumViewer.MouseMove += OnMouseMove;
			spectrumViewer.MouseRightButtonDown += OnMouseRightButtonDown;
			spectrumViewer.KeyDown += OnKeyDown;
		}
	}

	protected override void UnsubscribeFromViewerEvents()
	{
		base.UnsubscribeFromViewerEvents();
		ISpectrumViewer spectrumViewer = base.SpectrumViewer;
		if (spectrumViewer != null)
		{
			spectrumViewer.MouseLeftButtonDown -= OnMouseLeftButtonDown;
			spectrumViewer.MouseLeftButtonUp -= OnMouseLeftButtonUp;
			spectrumViewer.MouseMove -= OnMouseMove;
			spectrumViewer.MouseRightButtonDown -= OnMouseRightButtonDown;
			spectrumViewer.KeyDown -= OnKeyDown;
		}
	}

	/// <summary>
	/// Shows the Rectangle cursor when annotations can be added, otherwise No.
	/// </summary>
	protected override void UpdateCursor()
	{
		base.Cursor = (base.CanAddAnnotations ? Cursors.Rectangle : Cursors.No);
	}

	private void OnMouseMove(object sender, MouseEventArgs e)
	{
		// Moves that are not part of a drag started here do nothing.
		if (!base.Dragging)
		{
			return;
		}
		IInputElement graphRegion = base.SpectrumViewer?.GraphRegion;
		if (graphRegion != null)
		{
			endPosition = e.GetPosition(graphRegion);
			// Orders the corners so Width and Height stay non-negative. A press at (2.0, 500) with
			// the cursor at (1.5, 800) gives Left 1.5, Top 500, Width 0.5 and Height 300.
			Point point = new Point(XAxis.GetValueAtPosition(startPosition.X), YAxis.GetValueAtPosition(startPosition.Y));
			Point point2 = new Point(XAxis.GetValueAtPosition(endPosition.X), YAxis.GetValueAtPosition(endPosition.Y));
			((RectangleAnnotationBase)annotation).Left = Math.Min(point.X, point2.X);
			((RectangleAnnotationBase)annotation).Top = Math.Min(point.Y, point2.Y);
			((RectangleAnnotationBase)annotation).Width = Math.Abs(point.X - point2.X);
			((RectangleAnnotationBase)annotation).Height = Math.Abs(point.Y - point2.Y);
		}
	}

	private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		if (base.Dragging)
		{
			ReleaseMouse();
			base.Dragging = false;
			OnAnnotationFinished();
		}
	}

	private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (!base.CanAddAnnotations)
		{
			return;
		}
		ISpectrumViewer spectrumViewer = base.SpectrumViewer;
		if (spectrumViewer != null)
		{
			IInputElement graphRegion = spectrumViewer.GraphRegion;
			if (graphRegion != null)
			{
				// Creates a fresh annotation on each press. Start and end are the same point, so
				// it begins with zero Width and Height.
				annotation = new RectangleAnnotation();
				startPosition = e.GetPosition(graphRegion);
				endPosition = startPosition;
				Point point = new Point(XAxis.GetValueAtPosition(startPosition.X), YAxis.GetValueAtPosition(startPosition.Y));
				Point point2 = new Point(XAxis.GetValueAtPosition(endPosition.X), YAxis.GetValueAtPosition(endPosition.Y));
				((AnnotationBase)annotation).LineColor = MicroscopeImageViewerSettings.Default.LineColor;
				((AnnotationBase)annotation).LineWidth = MicroscopeImageViewerSettings.Default.LineWidth;
				((RectangleAnnotationBase)annotation).Left = Math.Min(point.X, point2.X);
				((RectangleAnnotationBase)annotation).Top = Math.Min(point.Y, point2.Y);
				((RectangleAnnotationBase)annotation).Width = Math.Abs(point.X - point2.X);
				((RectangleAnnotationBase)annotation).Height = Math.Abs(point.Y - point2.Y);
				base.Annotation = annotation;
				CaptureMouse();
				// The add is skipped when the viewer has no user annotations spectrum, but the
				// drag still starts.
				spectrumViewer.UserAnnotationsSpectrum?.TryAddUserAnnotation(annotation);
				base.Dragging = true;
			}
		}
	}

	/// <summary>
	/// A right press and Escape both go to the base CancelAnnotation, whether or not a drag is in
	/// progress.
	/// </summary>
	private void OnMouseRightButtonDown(object sender, MouseEventArgs e)
	{
		CancelAnnotation();
	}

	private void OnKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Escape)
		{
			CancelAnnotation();
		}
	}
}
