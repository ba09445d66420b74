/*
 * Places text annotations with an arrow on a spectrum. A left press, when annotations may be
 * added, creates a TextAnnotation at the press point with line and font styling from the
 * microscope viewer defaults. It adds the annotation to the viewer's user annotations and captures
 * the mouse. Moves set the arrow to the offset from that point in data units. The release asks the
 * viewer to select an annotation at the release point and then finishes the annotation. A right
 * press or Escape cancels it.
 */
using System.Windows;
using System.Windows.Input;
using NORVOLOR.Mustang.Controls.ImageViewers.Microscope;
using NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools;

public class TextTool : AnnotationTool
{
	private TextAnnotation annotation;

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
	/// Shows the Text cursor when annotations can be added, otherwise No.
	/// </summary>
	protected override void UpdateCursor()
	{
		if (base.CanAddAnnotations)
		{
			base.Cursor = Cursors.Text;
		}
		else
		{
			base.Cursor = Cursors.No;
		}
	}

	private void OnMouseMove(object sender, MouseEventArgs e)
	{
		if (!base.Dragging)
		{
			return;
		}
		IInputElement graphRegion = base.SpectrumViewer?.GraphRegion;
		if (graphRegion != null)
		{
			endPosition = e.GetPosition(graphRegion);
			Point point = new Point(XAxis.GetValueAtPosition(startPosition.X), YAxis.GetValueAtPosition(startPosition.Y));
			Point point2 = new Point(XAxis.GetValueAtPosition(endPosition.X), YAxis.GetValueAtPosition(endPosition.Y));
			// Arrow is a data-unit offset, not an absolute point. A press at (1.0, 200) with the
			// cursor at (1.4, 350) gives Arrow (0.4, 150).
			annotation.Arrow = (Point)(point2 - point);
		}
	}

	private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		if (base.Dragging)
		{
			ReleaseMouse();
			base.Dragging = false;
			ISpectrumViewer spectrumViewer = base.SpectrumViewer;
			if (spectrumViewer != null)
			{
				// The position is taken relative to the viewer, not the graph region used while
				// drawing.
				Point position = e.GetPosition((IInputElement)spectrumViewer);
				spectrumViewer.SelectAnnotation(position);
			}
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
				annotation = new TextAnnotation();
				startPosition = e.GetPosition(graphRegion);
				endPosition = startPosition;
				Point point = new Point(XAxis.GetValueAtPosition(startPosition.X), YAxis.GetValueAtPosition(startPosition.Y));
				Point point2 = new Point(XAxis.GetValueAtPosition(endPosition.X), YAxis.GetValueAtPosition(endPosition.Y));
				((AnnotationBase)annotation).LineColor = MicroscopeImageViewerSettings.Default.LineColor;
				((AnnotationBase)annotation).LineWidth = MicroscopeImageViewerSettings.Default.LineWidth;
				annotation.FontColor = MicroscopeImageViewerSettings.Default.FontColor;
				annotation.FontSize = MicroscopeImageViewerSettings.Default.FontSize;
				// Position stays fixed at the press point; only Arrow changes after this, starting
				// as a zero offset.
				annotation.FirstCreated = true;
				annotation.Position = point;
				annotation.Arrow = (Point)(point2 - point);
				base.Annotation = annotation;
				CaptureMouse();
				// The add is skipped when the viewer has no user annotations spectrum, yet the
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
