/*
 * Turns left-button and wheel input on a DynamicDataDisplay plotter into panning, box zoom, box
 * selection and wheel zoom, and reports selections through DataSelectionEvent. Handlers are hooked
 * on attach and removed on detach. OnMouseDown picks a mode from Keyboard.Modifiers, OnMouseMove
 * drags the viewport or resizes selectionRect and its adorner, and OnMouseUp ends the active mode.
 * A plain click released within 200 ms ends a pan and also raises a selection at the click point.
 * Losing focus cancels every mode, and Escape or Backspace cancel a zoom or selection rectangle.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Navigation;

namespace NORVOLOR.Mustang.Controls
{
	internal class SelectionMouseNavigation : MouseNavigationBase
	{
		/// <summary>
		/// Multiplied by the wheel notches (delta / 120) to get the zoom factor passed to
		/// DataRect.Zoom.
		/// </summary>
		private const double WheelZoomSpeed = 1.2;

		/// <summary>
		/// Starts with an empty handler so raising never meets null, even with no subscribers.
		/// </summary>
		public event EventHandler<DataSelectionEventArgs> DataSelectionEvent = (o, e) => { };

		private bool isPanning = false;
		private bool isZooming = false;
		private bool isSelectingRange = false;
		private Point panningStartPointInScreen;
		private Point panningStartPointInViewport;
		private Point selectionStartPoint;

		/// <summary>
		/// Screen-space rectangle being dragged; null until the first move after a press and again
		/// after each drop.
		/// </summary>
		private Rect? selectionRect;
		private bool adornerAdded;
		private AdornerLayer selectionAdornerLayer;
		private RectangleSelectionAdorner selectionAdorner;
		/// <summary>
		/// Timestamp, in milliseconds, of the press that started a pan; OnMouseUp uses it to tell a
		/// click from a drag.
		/// </summary>
		private int mouseDownTimestamp;

		public SelectionMouseNavigation()
		{
			IsSelectionEnabled = true;
		}

		public bool IsSelectionEnabled { get; set; }

		protected override void OnPlotterAttached( Plotter plotter )
		{
			base.OnPlotterAttached( plotter );

			// Handlers go on Parent through Mouse attached events, so presses anywhere in the
			// parent reach this object; the key handler sits on the plotter itself.
			Mouse.AddMouseDownHandler( Parent, OnMouseDown );
			Mouse.AddMouseMoveHandler( Parent, OnMouseMove );
			Mouse.AddMouseUpHandler( Parent, OnMouseUp );
			Mouse.AddMouseWheelHandler( Parent, OnMouseWheel );
			plotter.KeyDown += OnParentKeyDown;
		}

		protected override void OnPlotterDetaching( Plotter plotter )
		{
			plotter.KeyDown -= OnParentKeyDown;

			Mouse.RemoveMouseDownHandler( Parent, OnMouseDown );
			Mouse.RemoveMouseMoveHandler( Parent, OnMouseMove );
			Mouse.RemoveMouseUpHandler( Parent, OnMouseUp );
			Mouse.RemoveMouseWheelHandler( Parent, OnMouseWheel );

			base.OnPlotterDetaching( plotter );
		}

		/// <summary>
		/// Cancels any rectangle and ends a pan when focus leaves, so no mode stays active without
		/// a matching mouse-up.
		/// </summary>
		protected override void OnLostFocus(RoutedEventArgs e)
		{
			if (isSelectingRange || isZooming)
			{
				DropSelectionAdorner();
				isSelectingRange = false;
				isZooming = false;
			}

			if (isPanning)
			{
				Plotter2D.Viewport.PanningState = Viewport2DPanningState.None;
				isPanning = false;
			}

			ReleaseMouseCapture();
			base.OnLostFocus(e);
		}


		private void OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (ShouldStartPanning(e))
			{
				this.mouseDownTimestamp = e.Timestamp;
				StartPanning(e);
			}

			if (ShouldStartZoom(e))
			{
				StartZoom(e);
			}

			if (IsSelectionEnabled && ShouldStartSelectingRange(e))
			{
				StartSelectingRange(e);
			}

			// Focuses the plotter on a press so OnParentKeyDown can receive Escape or Backspace;
			// that press is then marked handled.
			if (!Plotter.IsFocused)
			{
				Plotter.Focus();
				e.Handled = true;
			}
		}

		private void StartPanning(MouseButtonEventArgs e)
		{
			panningStartPointInScreen = e.GetPosition(this);
			// The start is kept in viewport coordinates so each move compares data-space
			// positions.
			panningStartPointInViewport = panningStartPointInScreen.ScreenToViewport(Viewport.Transform);
			// Old visible rect is recorded for undo; StopPanning records the new one to pair with
			// it.
			Plotter2D.UndoProvider.CaptureOldValue(Viewport, Viewport2D.VisibleProperty, Viewport.Visible);

			isPanning = true;
			Viewport.PanningState = Viewport2DPanningState.Applying;
			e.Handled = true;
		}

		private void StartZoom(MouseButtonEventArgs e)
		{
			selectionStartPoint = e.GetPosition(this);

			// A press outside the output area starts nothing and leaves the event unhandled.
			if (Viewport.Output.Contains(selectionStartPoint))
			{
				isZooming = true;
				AddSelectionAdorner();
				CaptureMouse();
				e.Handled = true;
			}
		}

		private void StartSelectingRange(MouseButtonEventArgs e)
		{
			selectionStartPoint = e.GetPosition(this);

			if (Viewport.Output.Contains(selectionStartPoint))
			{
				isSelectingRange = true;
				AddSelectionAdorner();
				CaptureMouse();
				e.Handled = true;
			}
		}

		private void AddSelectionAdorner()
		{
			// adornerAdded keeps repeated starts from stacking adorners; with no adorner layer
			// above this element nothing is added and the flag stays false.
			if (!adornerAdded)
			{
				var adornerLayer = SelectionAdornerLayer;
				if (adornerLayer != null)
				{
					selectionAdorner = new RectangleSelectionAdorner( this ) { Border = selectionRect };

					adornerLayer.Add( selectionAdorner );
					adornerAdded = true;
				}
			}
		}

		private AdornerLayer SelectionAdornerLayer
		{
			get
			{
				// Only a found layer is cached; a null result is looked up again on the next
				// access.
				if ( selectionAdornerLayer == null)
				{
					// Get the AdornerLayer for the playing surface
					selectionAdornerLayer = AdornerLayer.GetAdornerLayer( this );

					if (selectionAdornerLayer != null)
					{
						// Made hit-test invisible so the drawn rectangle does not catch mouse
						// input meant for the plot.
						selectionAdornerLayer.IsHitTestVisible = false;
					}
				}
				return selectionAdornerLayer;
			}
		}

		private bool IsInteracting
		{
			get { return isPanning || isZooming || isSelectingRange; }
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!IsInteracting)
				return;

			// Moves act only while the left button is held; a move with it released leaves the
			// mode on until mouse-up or focus loss.
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				if (isPanning)
				{
					if (!IsMouseCaptured)
					{
						CaptureMouse();
					}

					Point screenPosition = GetScreenPositionForMouseEvent(e);
					Point origin = Viewport.Visible.Location;
					Vector delta = panningStartPointInViewport - screenPosition;
					// Shifts the visible origin by the start point minus the pointer's current
					// point, both in viewport coordinates; e.g. start x 5 and pointer x 6 move the
					// origin by -1.
					origin += delta;

					if (delta.X != 0 || delta.Y != 0)
					{
						Cursor = Cursors.ScrollAll;
						DataRect visible = Viewport.Visible;
						visible.Location = origin;
						Viewport.RequestedVisible = visible;
					}

					e.Handled = true;
				}
				else if (isZooming)
				{
					UpdateRect( e.GetPosition( this ), true );
					e.Handled = true;
				}
				else if (isSelectingRange)
				{
					UpdateRect( e.GetPosition( this ), false );
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Builds the rect from the press point to the current point, clipped to the output area.
		/// With Alt during a zoom, one side is cut to match the output ratio; e.g. a 100×100 drag
		/// upward on a 400×200 output is cut to 100×50, then moved down 50 so it again contains the
		/// start point.
		/// </summary>
		private void UpdateRect(Point zoomEndPoint, bool isZooming)
		{
			Rect viewport = Viewport.Output;
			Rect r = new Rect(selectionStartPoint, zoomEndPoint);
			r = Rect.Intersect(r, viewport);

			bool maintainAspectRatio = isZooming && IsAltPressed;
			if (maintainAspectRatio)
			{
				double ratioNew = r.Width / r.Height;
				double ratioWaited = viewport.Width / viewport.Height;

				if (ratioNew < ratioWaited)
				{
					double prevHeight = r.Height;
					double newHeight = (r.Width) / ratioWaited;
					r.Height = newHeight;
					if (!r.Contains(selectionStartPoint))
					{
						r.Offset(0, prevHeight - newHeight);
					}
				}
				else
				{
					double prevWidth = r.Width;
					double newWidth = r.Height * ratioWaited;
					r.Width = newWidth;
					if (!r.Contains(selectionStartPoint))
					{
						r.Offset(prevWidth - newWidth, 0);
					}
				}
			}

			selectionRect = r;
			UpdateSelectionAdorner();
		}

		private void UpdateSelectionAdorner()
		{
			selectionAdorner.Border = selectionRect;
			selectionAdorner.InvalidateVisual();
		}

		private void OnMouseUp(object sender, MouseButtonEventArgs e)
		{
			bool isMultiSelecting;
			bool isDeselecting;
			GetSelectionModifierFlags(out isMultiSelecting, out isDeselecting);

			// Only a left-button release ends a mode, and only one, checked in the order pan,
			// zoom, selection; modifier flags are read at release time.
			if (e.ChangedButton == MouseButton.Left)
			{
				if (isPanning)
				{
					StopPanning();
					// A release within 200 ms of the press counts as a click, giving X and Y
					// ranges that both collapse to the release point in this element's screen
					// coordinates.
					if (e.Timestamp - this.mouseDownTimestamp < 200)
					{
						var pos = e.GetPosition(this);
						this.RaiseDataSelectionEvent(isMultiSelecting, isDeselecting, new Range<double>(pos.X, pos.X), new Range<double>(pos.Y, pos.Y));
					}
				}
				else if (isZooming)
				{
					StopZooming();
				}
				else if (isSelectingRange)
				{
					StopSelectingRange();
				}
			}
		}

		private void StopPanning()
		{
			isPanning = false;
			Plotter2D.UndoProvider.CaptureNewValue( Plotter2D.Viewport, Viewport2D.VisibleProperty, Viewport.Visible );
			if (!Plotter.IsFocused)
			{
				Plotter2D.Focus();
			}
			Plotter2D.Viewport.PanningState = Viewport2DPanningState.None;
			ReleaseMouseCapture();
			Cursor = null;
		}

		private void StopZooming()
		{
			isZooming = false;

			// A press with no mouse move leaves selectionRect null, so nothing is zoomed, but the
			// adorner is still dropped.
			if (selectionRect.HasValue)
			{
				CoordinateTransform transform = Viewport.Transform;
				// Screen corners are turned into viewport coordinates so the drawn box becomes the
				// new visible data rect.
				Point p1 = selectionRect.Value.TopLeft.ScreenToViewport( transform );
				Point p2 = selectionRect.Value.BottomRight.ScreenToViewport( transform );
				DataRect dataRect = new DataRect( p1, p2 );
				Viewport.RequestedVisible = dataRect;
			}

			DropSelectionAdorner();
		}

		private static void GetSelectionModifierFlags(out bool isMultiSelecting, out bool isDeselecting)
		{
			isMultiSelecting = IsCtrlPressed;
			isDeselecting = IsAltPressed;
		}

		private void StopSelectingRange()
		{
			isSelectingRange = false;

			if (selectionRect.HasValue)
			{
				bool isMultiSelecting;
				bool isDeselecting;
				GetSelectionModifierFlags( out isMultiSelecting, out isDeselecting );

				Point topLeft = selectionRect.Value.TopLeft;
				Point bottomRight = selectionRect.Value.BottomRight;
				// Selection ranges stay in this element's screen coordinates, left to right and
				// top to bottom, unlike zoom, which converts to viewport coordinates.
				RaiseDataSelectionEvent(isMultiSelecting, isDeselecting, new Range<double>(topLeft.X, bottomRight.X), new Range<double>(topLeft.Y, bottomRight.Y));
			}

			DropSelectionAdorner();
		}

		private void DropSelectionAdorner()
		{
			// A non-null rect, an added adorner or a held capture leads to the adorner's removal
			// and release of the mouse capture.
			if (selectionRect.HasValue || adornerAdded || IsMouseCaptured)
			{
				selectionRect = null;
				ReleaseMouseCapture();

				var adornerLayer = SelectionAdornerLayer;
				if (adornerLayer != null)
				{
					adornerLayer.Remove(selectionAdorner);
					adornerAdded = false;
				}
			}
		}

		private void OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Skips wheel events another handler already consumed and consumes this one.
			if (!e.Handled)
			{
				Point mousePoint = e.GetPosition(this);
				int rotationDelta = -e.Delta;

				MouseWheelZoom(mousePoint, rotationDelta);
				e.Handled = true;
			}
		}

		void MouseWheelZoom(Point mousePos, double wheelRotationDelta)
		{
			// The wheel value arrives negated and is divided by 120 as a double. For example,
			// e.Delta -120 gives 120, so the factor is 1 × 1.2 = 1.2. An e.Delta of 120 gives
			// -120, so the factor is 1 / 1.2 ≈ 0.83. The factor is applied around the pointer's
			// viewport position.
			var point = mousePos.ScreenToViewport(Viewport.Transform);
			var invert = wheelRotationDelta < 0;
			var delta = Math.Abs(wheelRotationDelta / 120);

			delta *= WheelZoomSpeed;
			if (invert)
			{
				delta = 1 / delta;
			}

			Viewport.RequestedVisible = Viewport.Visible.Zoom(point, delta);
		}

		private Point GetScreenPositionForMouseEvent(MouseEventArgs e)
		{
			var point = e.GetPosition( this );

			var viewportPoint = point.ScreenToViewport( Viewport.Transform );
			return viewportPoint;
		}

		private void OnParentKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape || e.Key == Key.Back)
			{
				// Only a zoom or selection drag is cancelled; a pan ignores these keys.
				if (isZooming || isSelectingRange)
				{
					isZooming = false;
					isSelectingRange = false;
					// The rect is cleared before DropSelectionAdorner, which still removes the
					// adorner from the layer.
					selectionRect = null;
					ReleaseMouseCapture();
					DropSelectionAdorner();
					e.Handled = true;
				}
			}
		}

		private void RaiseDataSelectionEvent(bool isMultiSelecting, bool isDeselecting, Range<double> xRange, Range<double> yRange)
		{
			DataSelectionEvent(this, new DataSelectionEventArgs(xRange, yRange, isMultiSelecting, isDeselecting));
		}

		private static bool IsAltPressed
		{
			get
			{
				return Keyboard.IsKeyDown( Key.LeftAlt ) || Keyboard.IsKeyDown( Key.RightAlt );
			}
		}

		private static bool IsCtrlPressed
		{
			get { return Keyboard.IsKeyDown( Key.LeftCtrl ) || Keyboard.IsKeyDown( Key.RightCtrl ); }
		}

		private static bool ShouldStartPanning( MouseButtonEventArgs e )
		{
			ModifierKeys modifiers = Keyboard.Modifiers;
			// The three tests never overlap: no modifiers pans, any combination with Alt zooms,
			// and Ctrl or Shift without Alt selects, so Alt+Ctrl zooms. Other modifier
			// combinations, such as the Windows key alone, start nothing.
			return e.ChangedButton == MouseButton.Left && modifiers == ModifierKeys.None;
		}

		private static bool ShouldStartZoom( MouseButtonEventArgs e )
		{
			ModifierKeys modifiers = Keyboard.Modifiers;
			return e.ChangedButton == MouseButton.Left && ( ModifierKeys.Alt | modifiers ) == modifiers;
		}

		private static bool ShouldStartSelectingRange( MouseButtonEventArgs e )
		{
			ModifierKeys modifiers = Keyboard.Modifiers;
			return e.ChangedButton == MouseButton.Left && ( ModifierKeys.Alt | modifiers ) != modifiers && ( ( ModifierKeys.Control | modifiers ) == modifiers || ( ModifierKeys.Shift | modifiers ) == modifiers );
		}
	}
}
