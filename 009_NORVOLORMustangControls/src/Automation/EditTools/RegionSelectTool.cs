/*
 * Draws, moves and resizes the montage viewer's selection rectangle with the left mouse button,
 * and sets a cursor that shows which action a press would start. Where the press lands picks one
 * of three modes: on a selection edge, inside the region, or elsewhere to start a new rectangle.
 * Each move applies the step since the previous position. The release applies the last step,
 * clears a rectangle that rounds to zero width or height, and returns to the idle mode. Every
 * handler casts the sender to MontageViewer, so the tool only works on that viewer.
 */
using System;
using System.Windows;
using System.Windows.Input;



namespace NORVOLOR.Mustang.Controls.Automation.EditTools
{
    public class RegionSelectTool : ZoomableTool
    {
        /// <summary>
        /// Starts as None, the idle state between a release and the next press. The hover-cursor
        /// choice in OnMouseMove relies on this.
        /// </summary>
        private Mode actionMode;
        private Cursor mouseCursor = System.Windows.Input.Cursors.Arrow;
        private Point previousPosition;
        /// <summary>
        /// The edge being dragged in EdgeMove mode. It is replaced by whatever MoveSelectionEdge
        /// returns on each move, and reset to None on release.
        /// </summary>
        private MontageViewer.Edge moveEdge;



        public override Cursor GetCursor()
        {
            return mouseCursor;
        }

        public override void OnMouseDown(IAutomationViewer sender, MouseButtonEventArgs e)
        {
            MontageViewer montage = (MontageViewer)sender;

            Point mp = e.GetPosition(sender);

            if (e.ChangedButton == MouseButton.Left)
            {
                // The mode below is set even if capture fails, but moves and the release only act
                // while IsToolActive is true.
                IsToolActive = sender.CaptureMouse();

                // The edge test comes before the inside test, so a point that is both on an edge
                // and inside the region resizes rather than moves.
                moveEdge = montage.WhichSelectionEdgeIsUnder(mp);

                if (moveEdge != MontageViewer.Edge.None)
                {
                    actionMode = Mode.EdgeMove;
                }
                else if (montage.IsPointInSelectionRegion(mp))
                {
                    actionMode = Mode.Move;
                }
                else
                {
                    actionMode = Mode.Draw;
                    montage.StartSelectionRectangle(mp);
                }

                previousPosition = mp;
            }
        }

        public override void OnMouseMove(IAutomationViewer sender, MouseEventArgs e)
        {
            MontageViewer montage = (MontageViewer)sender;

            Point mp = e.GetPosition(sender);

            // During an edge drag the remembered edge sets the cursor, so the cursor stays steady
            // even when the pointer drifts off the edge. Otherwise the edge under the pointer is
            // used for hovering.
            MontageViewer.Edge selectionEdge = moveEdge;
            if (selectionEdge == MontageViewer.Edge.None)
            {
                selectionEdge = montage.WhichSelectionEdgeIsUnder(mp);
            }

            // Hover cursors apply only in the idle mode; during a drag the current mode decides.
            // For example, hovering over the top-right corner shows the NE-SW diagonal resize
            // cursor, and hovering inside the region shows the four-way cursor.
            if ((actionMode == Mode.EdgeMove) ||
                ((actionMode == Mode.None) && (selectionEdge != MontageViewer.Edge.None)))
            {
                switch (selectionEdge)
                {
                    case MontageViewer.Edge.Left:
                    case MontageViewer.Edge.Right:
                        mouseCursor = Cursors.SizeWE;
                        break;

                    case MontageViewer.Edge.Top:
                    case MontageViewer.Edge.Bottom:
                        mouseCursor = Cursors.SizeNS;
                        break;

                    case MontageViewer.Edge.TopRight:
                    case MontageViewer.Edge.BottomLeft:
                        mouseCursor = Cursors.SizeNESW;
                        break;
                    case MontageViewer.Edge.BottomRight:
                    case MontageViewer.Edge.TopLeft:
                        mouseCursor = Cursors.SizeNWSE;
                        break;
                    default:
                        mouseCursor = Cursors.Arrow;
                        break;
                }
            }
            else if ((actionMode == Mode.Move) || ((actionMode == Mode.None) && (montage.IsPointInSelectionRegion(mp))))
            {
                mouseCursor = Cursors.SizeAll;
            }
            else if (actionMode == Mode.Draw)
            {
                mouseCursor = Cursors.Arrow;
            }
            else
            {
                mouseCursor = Cursors.Arrow;
            }

            // Move and edge drags apply only the change since the last event, so previousPosition
            // must be refreshed after each step. Draw instead passes the absolute pointer position
            // as the rectangle's far corner.
            if (IsToolActive)
            {
                double dx = mp.X - previousPosition.X;
                double dy = mp.Y - previousPosition.Y;

                if (actionMode == Mode.EdgeMove)
                {
                    moveEdge = montage.MoveSelectionEdge(moveEdge, dx, dy);
                }
                else if (actionMode == Mode.Move)
                {
                    montage.MoveSelectionRectangle(dx, dy);
                }
                else if (actionMode == Mode.Draw)
                {
                    montage.EndSelectionRectangle(mp);
                }

                previousPosition = mp;
            }
        }

        public override void OnMouseUp(IAutomationViewer sender, MouseButtonEventArgs e)
        {
            MontageViewer montage = (MontageViewer)sender;

            if (e.ChangedButton == MouseButton.Left && IsToolActive)
            {
                IsToolActive = false;
                sender.ReleaseMouseCapture();

                Point mp = e.GetPosition(sender);

                double dx = mp.X - previousPosition.X;
                double dy = mp.Y - previousPosition.Y;


                if (actionMode == Mode.EdgeMove)
                {
                    montage.MoveSelectionEdge(moveEdge, dx, dy);
                    moveEdge = MontageViewer.Edge.None;
                }
                else if (actionMode == Mode.Move)
                {
                    montage.MoveSelectionRectangle(dx, dy);
                }
                else if (actionMode == Mode.Draw)
                {
                    montage.EndSelectionRectangle(mp);
                }

                // A click without dragging leaves a rectangle under about half a pixel wide or
                // high. That rounds to 0 and is cleared rather than kept as an empty selection.
                if (Math.Round(montage.SelectionBoundsPixels.Width) == 0 || Math.Round(montage.SelectionBoundsPixels.Height) == 0)
                {
                    montage.ClearSelectionRectangle();
                }

                actionMode = Mode.None;
            }
        }



        /// <summary>
        /// The interaction chosen at press time. Move drags the whole region, EdgeMove resizes from
        /// one edge or corner, and Draw stretches a new rectangle from the press point.
        /// </summary>
        private enum Mode
        {
            None,
            Move,
            EdgeMove,
            Draw
        };
    }
}
