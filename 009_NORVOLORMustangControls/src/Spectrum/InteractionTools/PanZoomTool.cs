/*
 * Pans and zooms a spectrum plot with the mouse, from local WPF events or from remote events that
 * carry translated coordinates. A left press inside the spectrum area records anchor values in
 * Start, and later moves go through MouseMoved. A plain drag scrolls X by its distance from the X
 * anchor, a Control drag zooms X about the press value, and the Y maximum is recomputed from the Y
 * anchor and the cursor pixel. The wheel zooms X about the cursor, and a middle press resets the
 * scales. Locked axes are left alone, and when both are locked the cursor shows No.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using NORVOLOR.Remote.Controls;

namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools;

public class PanZoomTool : InteractionTool
{
	/// <summary>
	/// The X data value under the cursor at the press. A plain drag scrolls by its distance from
	/// this value, and a Control drag resets it after each zoom.
	/// </summary>
	private double panX;

	/// <summary>
	/// The Y data value at the press. It is not changed while dragging.
	/// </summary>
	private double panY;

	/// <summary>
	/// The X value at the press, which a Control drag zooms about.
	/// </summary>
	private double zoomX;

	/// <summary>
	/// The plot-area pixel X at the last move, used to measure how far a Control drag has moved.
	/// </summary>
	private double lastX;

	public bool IsActive { get; private set; }

	protected override void SubscribeToViewerEvents()
	{
		base.SubscribeToViewerEvents();
		ISpectrumViewer spectrumViewer = base.SpectrumViewer;
		if (spectrumViewer == null)
		{
			return;
		}
		spectrumViewer.MouseLeftButtonDown += OnMouseLeftButtonDown;
		spectrumViewer.MouseLeftButtonUp += OnMouseLeftButtonUp;
		spectrumViewer.MouseMove += OnMouseMove;
		spectrumViewer.LostMouseCapture += OnLostMouseCapture;
		spectrumViewer.MouseWheel += OnMouseWheel;
		spectrumViewer.MouseDown += OnMouseDown;
		IAxis xAxis = spectrumViewer.XAxis;
		if (xAxis != null)
		{
			xAxis.PropertyChanged += OnAxisPropertyChanged;
		}
		IAxis yAxis = spectrumViewer.YAxis;
		if (yAxis != null)
		{
			yAxis.PropertyChanged += OnAxisPropertyChanged;
		}
		UpdateCursor();
	}

	protected override void UnsubscribeFromViewerEvents()
	{
		base.UnsubscribeFromViewerEvents();
		ISpectrumViewer spectrumViewer = base.SpectrumViewer;
		if (spectrumViewer == null)
		{
			return;
		}
		spectrumViewer.MouseLeftButtonDown -= OnMouseLeftButtonDown;
		spectrumViewer.MouseLeftButtonUp -= OnMouseLeftButtonUp;
		spectrumViewer.MouseMove -= OnMouseMove;
		spectrumViewer.LostMouseCapture -= OnLostMouseCapture;
		spectrumViewer.MouseWheel -= OnMouseWheel;
		spectrumViewer.MouseDown -= OnMouseDown;
		IAxis xAxis = spectrumViewer.XAxis;
		if (xAxis != null)
		{
			xAxis.PropertyChanged -= OnAxisPropertyChanged;
		}
		IAxis yAxis = spectrumViewer.YAxis;
		if (yAxis != null)
		{
			yAxis.PropertyChanged -= OnAxisPropertyChanged;
		}
	}

	private static bool ControlKeyIsDown(ModifierKeys modifiers)
	{
		return (modifiers & ModifierKeys.Control) != 0;
	}

	private void OnAxisPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "IsLocked")
		{
			UpdateCursor();
		}
	}

	/// <summary>
	/// Shows the Pan cursor unless both the X and Y axes are locked. A missing viewer or axis
	/// counts as not locked.
	/// </summary>
	protected virtual void UpdateCursor()
	{
		bool bothAxesLocked = false;
		if (base.SpectrumViewer != null && base.SpectrumViewer.XAxis != null && base.SpectrumViewer.YAxis != null && base.SpectrumViewer.XAxis.IsLocked && base.SpectrumViewer.YAxis.IsLocked)
		{
			bothAxesLocked = true;
		}
		if (!bothAxesLocked)
		{
			base.Cursor = Cursors.Pan;
		}
		else
		{
			base.Cursor = Cursors.No;
		}
	}

	protected void OnMouseDown(object sender, MouseEventArgs e)
	{
		if (e.MiddleButton == MouseButtonState.Pressed)
		{
			base.SpectrumViewer?.ResetScales();
		}
	}

	internal override void OnRemoteMouseDown(RemoteMouseButtonEvent mouseEvent)
	{
		if (((RemoteMouseEvent)mouseEvent).MiddleButton == MouseButtonState.Pressed)
		{
			base.SpectrumViewer?.ResetScales();
		}
	}

	/// <summary>
	/// A double click releases mouse capture instead of starting a drag. A single click starts a
	/// drag only if capture succeeds.
	/// </summary>
	protected virtual void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (base.SpectrumViewer != null && XAxis != null && YAxis != null)
		{
			if (e.ClickCount >= 2)
			{
				Mouse.Capture(null);
			}
			else if (CaptureMouse())
			{
				Start(GetXValue(e), GetYValue(e));
			}
		}
	}

	/// <summary>
	/// Remote presses start a drag without capturing the mouse, and double clicks are ignored.
	/// </summary>
	internal override void OnRemoteMouseLeftButtonDown(RemoteMouseButtonEvent mouseEvent)
	{
		if (base.SpectrumViewer != null && XAxis != null && YAxis != null && mouseEvent.ClickCount < 2)
		{
			Start(GetTranslatedXValue(mouseEvent), GetTranslatedYValue(mouseEvent));
		}
	}

	public virtual void OnMouseMove(object sender, MouseEventArgs e)
	{
		if (IsActive)
		{
			MouseMoved(GetXValue(e), GetYValue(e), Keyboard.Modifiers);
		}
	}

	internal override void OnRemoteMouseMove(RemoteMouseEvent mouseEvent)
	{
		if (IsActive)
		{
			MouseMoved(GetTranslatedXValue(mouseEvent), GetTranslatedYValue(mouseEvent), mouseEvent.KeyboardModifiers);
		}
	}

	/// <summary>
	/// Does not call Stop itself. IsActive is cleared when the viewer raises LostMouseCapture,
	/// whereas a remote release calls Stop directly.
	/// </summary>
	protected virtual void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		ReleaseMouse();
	}

	internal override void OnRemoteMouseLeftButtonUp(RemoteMouseButtonEvent mouseEvent)
	{
		Stop();
	}

	private void OnLostMouseCapture(object sender, MouseEventArgs e)
	{
		Stop();
	}

	private void OnMouseWheel(object sender, MouseWheelEventArgs e)
	{
		IAxis xAxis = XAxis;
		if (xAxis != null && !xAxis.IsLocked)
		{
			// Each 200 units of wheel delta scale by 1.5. A delta of 120 gives 1.5^0.6 ≈ 1.275,
			// and -120 gives ≈ 0.784.
			double scaleFactor = Math.Pow(1.5, (double)e.Delta / 200.0);
			xAxis.IsAutoScaleEnabled = false;
			xAxis.ZoomAboutValue(scaleFactor, GetXValue(e));
			e.Handled = true;
		}
	}

	internal override void OnRemoteMouseWheel(RemoteMouseWheelEvent mouseEvent)
	{
		IAxis xAxis = XAxis;
		if (xAxis != null && !xAxis.IsLocked)
		{
			double scaleFactor = Math.Pow(1.5, (double)mouseEvent.Delta / 200.0);
			xAxis.IsAutoScaleEnabled = false;
			xAxis.ZoomAboutValue(scaleFactor, GetTranslatedXValue(mouseEvent));
		}
	}

	public void Stop()
	{
		IsActive = false;
	}

	/// <summary>
	/// Ignored outside the spectrum area or when there is no X axis, so IsActive stays false and
	/// moves do nothing.
	/// </summary>
	private void Start(double x, double y)
	{
		if (IsMouseInSpectrumArea(x, y))
		{
			IAxis xAxis = XAxis;
			if (xAxis != null)
			{
				panX = x;
				panY = y;
				zoomX = panX;
				lastX = xAxis.GetPlotAreaCoordinate(x);
				IsActive = true;
			}
		}
	}

	private void MouseMoved(double x, double y, ModifierKeys modifiers)
	{
		IAxis xAxis = XAxis;
		if (xAxis == null)
		{
			return;
		}
		IAxis yAxis = YAxis;
		if (yAxis == null)
		{
			return;
		}
		if (!xAxis.IsLocked)
		{
			double plotAreaCoordinate = xAxis.GetPlotAreaCoordinate(x);
			// Control turns horizontal movement into zoom about zoomX. Moving 50 pixels right
			// gives factor 1.5, 25 pixels gives about 1.225, and leftward moves give factors below
			// 1.
			if (ControlKeyIsDown(modifiers))
			{
				double pixelsMoved = plotAreaCoordinate - lastX;
				double zoomFactor = Math.Pow(1.5, pixelsMoved / 50.0);
				if (zoomFactor != 1.0)
				{
					xAxis.IsAutoScaleEnabled = false;
					xAxis.ZoomAboutValue(zoomFactor, zoomX);
				}
				// Re-anchors panX to the value now under the cursor, so a later plain move scrolls
				// only by movement made after this point.
				panX = xAxis.GetValueAtPosition(plotAreaCoordinate);
			}
			else
			{
				// panX is not updated here, so each move scrolls by the distance between the value
				// now under the cursor and the anchor.
				double delta = x - panX;
				if (delta != 0.0)
				{
					xAxis.IsAutoScaleEnabled = false;
					xAxis.ScrollByDelta(-delta);
				}
			}
			// Recorded in both modes, so switching to a Control zoom measures from the latest
			// move.
			lastX = plotAreaCoordinate;
		}
		// A locked Y axis, or a Y value equal to the anchor, leaves the Y axis untouched.
		if (yAxis.IsLocked || panY == y)
		{
			return;
		}
		double yPlotAreaCoordinate = yAxis.GetPlotAreaCoordinate(y);
		// Asks the axis for a new Maximum from the anchor value panY and the cursor's pixel row.
		double value = yAxis.PositionValueAtPixelByAdjustingMaximum(panY, yPlotAreaCoordinate);
		IAxis altYAxis = AltYAxis;
		// With an alternate Y axis, both candidate maxima must pass before either is set, so the
		// two axes change together or not at all. A value at or below its Minimum, or above
		// MaximumUpperLimit, rejects the move.
		if (altYAxis != null)
		{
			double altYPlotAreaCoordinate = altYAxis.GetPlotAreaCoordinate(y);
			double altValue = altYAxis.PositionValueAtPixelByAdjustingMaximum(panY, altYPlotAreaCoordinate);
			if (!(value <= yAxis.Minimum) && !(altValue <= altYAxis.Minimum) && !(value > yAxis.MaximumUpperLimit) && !(altValue > altYAxis.MaximumUpperLimit))
			{
				yAxis.IsAutoScaleEnabled = false;
				yAxis.Maximum = value;
				altYAxis.IsAutoScaleEnabled = false;
				altYAxis.Maximum = altValue;
			}
		}
		else if (!(value <= yAxis.Minimum) && !(value > yAxis.MaximumUpperLimit))
		{
			yAxis.IsAutoScaleEnabled = false;
			yAxis.Maximum = value;
		}
	}
}
