using log4net;
using NORVOLOR.Mustang.Data.Regions;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public class BeamPositionEditorTool : SelectionEditorTool
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool canMove = false;
        private Vector mouseBeamOffset;
        private IBeamPositionSelectionStrategy strategy;
        private double minPixelSize;

        /// <summary>
        /// minPixelSize scales the arrow-key step. The parameterless constructor passes the size of
        /// one pixel of a 512-pixel image in normalised coordinates.
        /// </summary>
        public BeamPositionEditorTool(IBeamPositionSelectionStrategy strategy, double minPixelSize) : base(strategy)
        {
            this.strategy = strategy;
            this.minPixelSize = minPixelSize;
        }

        public BeamPositionEditorTool() : this(strategy: new DefaultBeamPositionStrategy(), minPixelSize: 1.0 / 512)
        { }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            if (EditorVisual == null || this.ImageViewer == null) return;
            if (!SelectionStrategy.IsSelectionEnabled)
                return;

            if (e.ChangedButton != MouseButton.Left)
                return;

            // If mouse event has more than 1 click then leave...
            if (e.ClickCount > 1)
                return;

            var p = GetTransformedPosition(e.GetPosition(EditorVisual));

            if (!IsPointWithinImageRegion(p))
                return;

            Log.DebugFormat("MouseDown - left button clicked {0}", p);

            // The drag keeps the grab offset only when it starts on the beam marker. A click
            // anywhere else moves the beam straight to the clicked point.
            if (canMove)
            {
                var beamPosition = strategy.BeamPosition;
                if (beamPosition.HasValue)
                    mouseBeamOffset = p - beamPosition.Value;
                else
                {
                    mouseBeamOffset = new Vector(0, 0);
                }
            }
            else
                mouseBeamOffset = new Vector(0, 0);

            //Capture the mouse (can't use Mouse.Capture since the images apparently have 
            //focus before you grab them)
            this.ImageViewer.CaptureMouse();

            Dragging = true;
            // OnDragStarted is called only after Dragging is set, and it is matched by
            // OnDragComplete in MouseUp.
            strategy.OnDragStarted();

            var newRegion = new PointRegion(p - mouseBeamOffset);
            SelectedRegion = newRegion;

            e.Handled = true;
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            if (EditorVisual == null || this.ImageViewer == null) return;
            if (e.ChangedButton != MouseButton.Left)
                return;

            // If mouse event has more than 1 click then leave...
            if (e.ClickCount > 1)
                return;

            Log.Debug("MouseUp");

            if (Dragging)
            {
                Dragging = false;
                this.ImageViewer.ReleaseMouseCapture();
                strategy.OnDragComplete();
            }

            OnSelectionComplete();
        }

        public override void MouseMove(MouseEventArgs e)
        {
            if (EditorVisual == null || this.ImageViewer == null) return;
            if (!SelectionStrategy.IsSelectionEnabled)
                return;

            var p = GetTransformedPosition(e.GetPosition(EditorVisual));
            Log.DebugFormat("MouseMove {0}", p);

            // While no drag is active, a move only decides whether the cursor is close enough to
            // grab the beam.
            if (!Dragging)
            {
                var beamPosition = strategy.BeamPosition;
                if (beamPosition.HasValue)
                {
                    var currentPosition = beamPosition.Value;
                    // The hit test is measured in transformed coordinates, so the 12-unit grab
                    // radius stays the same whatever the image scale. For example, a point 5 units
                    // right and 10 units down is at distance about 11.2 and can be grabbed.
                    var pCCD = Transform.Transform(p);
                    var currentPositionCCD = Transform.Transform(currentPosition);
                    var distanceFromBeam = (pCCD - currentPositionCCD).Length;
                    canMove = distanceFromBeam <= 12;
                }
                else
                {
                    canMove = false;
                }

                return;
            }
            // Each axis is clamped to the image bounding box, so a drag past the edge pins the
            // beam to that edge.
            var beamPos = p - mouseBeamOffset;
            var bounds = CalculateImageBoundingBox();
            beamPos.X = Math.Max(bounds.Left, beamPos.X);
            beamPos.X = Math.Min(bounds.Right, beamPos.X);
            beamPos.Y = Math.Max(bounds.Top, beamPos.Y);
            beamPos.Y = Math.Min(bounds.Bottom, beamPos.Y);
            Log.DebugFormat("new beam (normalised)={0}", beamPos);

            SelectedRegion = new PointRegion(beamPos);
        }

        public override void KeyDown(KeyEventArgs e)
        {
            Log.DebugFormat("KeyDown: {0}", e.Key);
            var consumed = false;
            try
            {
                // When selection is disabled, arrow keys are still marked handled so they do
                // nothing else, such as scrolling. Other disabled cases let the keys pass through.
                if (EditorVisual == null || this.ImageViewer == null || !strategy.HasBeamPositionController || !SelectionStrategy.IsSelectionEnabled)
                {
                    if (!SelectionStrategy.IsSelectionEnabled)
                    {
                        switch (e.Key)
                        {
                            case Key.Left:
                            case Key.Right:
                            case Key.Up:
                            case Key.Down:
                                e.Handled = true;
                                break;
                        }
                    }
                    return;
                }

                const double coarseFactor = 16;
                const double fineFactor = 1;
                // Control gives a step of 1×, Shift 64× and no modifier 16× the minimum pixel
                // size. If both are held, Control wins because it is checked first.
                var incrementPropotion = coarseFactor;
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    incrementPropotion = fineFactor;
                else if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                    incrementPropotion = 64;

                var increment = incrementPropotion * minPixelSize;
                // Don't move more than 5% at a time
                increment = Math.Min(increment, 0.05);

                var beamPosition = strategy.BeamPosition;
                Point newPosition = default;
                // With no beam position, nothing moves and the key is not consumed.
                if (beamPosition.HasValue)
                {
                    newPosition = beamPosition.Value;
                    switch (e.Key)
                    {
                        case Key.Left:
                            newPosition.Offset(-increment, 0);
                            consumed = true;
                            break;
                        case Key.Right:
                            newPosition.Offset(increment, 0);
                            consumed = true;
                            break;
                        case Key.Up:
                            newPosition.Offset(0, -increment);
                            consumed = true;
                            break;
                        case Key.Down:
                            newPosition.Offset(0, increment);
                            consumed = true;
                            break;
                        default:
                            consumed = false;
                            break;
                    }
                }

                if (consumed)
                {
                    e.Handled = true;
                    var bounds = CalculateImageBoundingBox();
                    newPosition.X = Math.Max(bounds.Left, newPosition.X);
                    newPosition.X = Math.Min(bounds.Right, newPosition.X);
                    newPosition.Y = Math.Max(bounds.Top, newPosition.Y);
                    newPosition.Y = Math.Min(bounds.Bottom, newPosition.Y);
                    // Holding a key down repeats KeyDown, so the drag is started only once. KeyUp
                    // completes it.
                    if (!strategy.IsDragging)
                        strategy.OnDragStarted();
                    SelectedRegion = new PointRegion(newPosition);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error on KeyDown", ex);
            }
            finally
            {
                // This runs in finally, so the base handler sees every key, even after an early
                // return or an exception that was logged.
                base.KeyDown(e);
            }
        }

        public override void KeyUp(KeyEventArgs e)
        {
            Log.DebugFormat("KeyUp {0}", e.Key);
            if (EditorVisual == null) return;
            if (this.ImageViewer == null)
                return;
            if (!strategy.HasBeamPositionController)
                return;
            if (!SelectionStrategy.IsSelectionEnabled)
                return;
            // Releasing an arrow key ends the keyboard drag and commits the selection once.
            switch (e.Key)
            {
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                    {
                        if (strategy.IsDragging)
                            strategy.OnDragComplete();
                        OnSelectionComplete();
                    }
                    break;
            }
            base.KeyUp(e);
        }

        public override void OnQueryCursor(QueryCursorEventArgs e)
        {
            // While the pointer is within grab range of the beam, the move cursor overrides the
            // base cursor.
            if (canMove)
            {
                e.Cursor = NORVOLOR.Mustang.Controls.Cursors.SizeAll;
                e.Handled = true;
            }
            else
            {
                base.OnQueryCursor(e);
            }
        }
    }
}
