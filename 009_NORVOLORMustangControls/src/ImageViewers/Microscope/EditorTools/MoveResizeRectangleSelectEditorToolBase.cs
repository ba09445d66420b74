using System.Windows;
using System.Windows.Input;
using NORVOLOR.Mustang.Data.Regions;
using NORVOLOR.Mustang.Controls.ImageViewers;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    /// <summary>
    /// Adds move and resize of a drawn rectangle on top of rectangle drawing. Lifecycle: Initial,
    /// then Drawn, then Move or Resize on press, then back to Drawn on release.
    /// </summary>
    public abstract class MoveResizeRectangleSelectEditorToolBase : RectangleSelectionEditorTool
    {
        protected enum EdgePart
        {
            None,
            Left,
            Right,
            Top,
            Bottom,
            TopLeft,
            BottomLeft,
            TopRight,
            BottomRight,
            Inside
        }
        protected enum EditingMode
        {
            /// <summary>
            /// Nothing to do
            /// </summary>
            Initial,
            /// <summary>
            /// The selection region has just been drawn
            /// </summary>
            Drawn,
            /// <summary>
            /// One of the selection regions edges is being resized
            /// </summary>
            Resize,
            /// <summary>
            /// The interior of the region is being moved
            /// </summary>
            Move
        }
        /// <summary>
        /// Set only through EditMode so that EditModeChanged fires for real changes only.
        /// </summary>
        EditingMode editMode;

        protected EdgePart SelectedPart { get; set; }

        public event System.EventHandler EditModeChanged;
        protected EditingMode EditMode
        {
            get { return editMode; }
            set
            {
                if (editMode != value)
                {
                    editMode = value;
                    if (EditModeChanged != null)
                        EditModeChanged(this, System.EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// True only while a press on an edge or the inside is being dragged.
        /// </summary>
        public bool IsEditing { get { return EditMode == EditingMode.Move || editMode == EditingMode.Resize; } }
        protected Point MouseStart { get; set; }
        /// <summary>
        /// Derived classes may use this to hold the rectangle as it was at the press, since
        /// DeltaMove receives its TopLeft.
        /// </summary>
        protected Rect OriginalAreaStart { get; set; }

        protected abstract bool IsInSelectedArea(Point current);

        /// <summary>
        /// Determine if the current mouse position overlaps any part of the selection area.
        /// </summary>
        /// <param name="current">The point in image space</param>
        /// <returns>The original area overlaps the current point</returns>
        protected abstract EdgePart EdgeSelected(Point current);

        /// <summary>
        /// Moves the selection area by the given mouse delta.
        /// </summary>
        /// <param name="mouseDelta">The mouse movement in image space</param>
        /// <param name="originalTopLeft">The top-left corner of the area when the move started</param>
        protected abstract void DeltaMove(ref Point mouseDelta, Point originalTopLeft);

        /// <summary>
        /// Resizes the selection area by the given mouse delta.
        /// </summary>
        /// <param name="mouseDelta">The mouse movement in image space</param>
        /// <param name="selectedEdge">The edge part being dragged</param>
        protected abstract void DeltaSize(ref Point mouseDelta, EdgePart selectedEdge);

        /// <summary>
        /// Tests if a line is selected; Used for when the image is drawn so that the bounding box.
        /// </summary>
        /// <param name="current">The point in image space</param>
        /// <returns>The current point is on the line</returns>
        protected static bool LineSelected(Point current, Point lineStart, Point lineEnd, double margin)
        {
            // Treats the segment as a box padded by margin on every side, which is correct only
            // when lineStart is the top or left end. Example: for (10,10)-(50,10) with margin 2,
            // points with 8<=X<=52 and 8<=Y<=12 count as on the line.
            var r = new RectangleRegion(lineStart.X - margin, lineStart.Y - margin, lineEnd.X + margin, lineEnd.Y + margin);

            return r.Rectangle.Contains(current);
        }

        /// <summary>
        /// Construct a default instance of the MoveResizeRectangleSelectEditorTool class.
        /// </summary>
        protected MoveResizeRectangleSelectEditorToolBase(ISelectionStrategy strategy)
            : base(strategy)
        {
            SelectedPart = EdgePart.None;
            EditMode = EditingMode.Initial;
        }

        /// <summary>
        /// Construct a default instance of the MoveResizeRectangleSelectEditorTool class.
        /// </summary>
        protected MoveResizeRectangleSelectEditorToolBase() : this(new MicroscopeImageViewerSelectionStrategy()) 
        {
            // Repeats what the chained constructor already set; it has no further effect.
            SelectedPart = EdgePart.None;
            EditMode = EditingMode.Initial;
        }
        protected override Cursor SelectionCursor
        {
            get { return SelectedCursor; }
        }

        protected Cursor SelectedCursor
        {
            get
            {
                Cursor cursorUsed = Cursors.Hand;
                // With no part under the pointer the hand cursor is used.
                if(this.SelectedPart!=EdgePart.None)
                switch (SelectedPart)
                {
                    case EdgePart.Left:
                    cursorUsed = Cursors.SizeWE;
                    break;

                    case EdgePart.Right:
                    cursorUsed = Cursors.SizeWE;
                    break;

                    case EdgePart.Top:
                    cursorUsed = Cursors.SizeNS;
                    break;

                    case EdgePart.Bottom:
                    cursorUsed = Cursors.SizeNS;
                    break;

                    case EdgePart.TopLeft:
                    cursorUsed = Cursors.SizeNWSE;
                    break;

                    case EdgePart.BottomLeft:
                    cursorUsed = Cursors.SizeNESW;
                    break;

                    case EdgePart.TopRight:
                    cursorUsed = Cursors.SizeNESW;
                    break;

                    case EdgePart.BottomRight:
                    cursorUsed = Cursors.SizeNWSE;
                    break;

                    case EdgePart.Inside:
                    cursorUsed = Cursors.SizeAll;
                    break;
                }
                return cursorUsed;
            }
        }
        protected EdgePart EdgeSelected(Point current, Rect boundingBox, Rect margin)
        {
            EdgePart part = EdgePart.None;

            // Test if the mouse is near a point.
            bool topEdgeSelected = LineSelected(current, boundingBox.TopLeft, boundingBox.TopRight, margin.Width);
            bool bottomEdgeSelected = false;
            // Bottom is tested only when the top does not match, so on a box thinner than two
            // margins the top edge wins.
            if(!topEdgeSelected) bottomEdgeSelected = LineSelected(current, boundingBox.BottomLeft, boundingBox.BottomRight, margin.Width);
            bool leftEdgeSelected = LineSelected(current, boundingBox.TopLeft, boundingBox.BottomLeft, margin.Width);
            bool rightEdgeSelected = false;
            // Likewise, the left edge wins over the right edge when both are within the margin.
            if(!leftEdgeSelected) rightEdgeSelected = LineSelected(current, boundingBox.TopRight, boundingBox.BottomRight, margin.Width);

            // Determine which edge part was chosen.
            if (topEdgeSelected)
            {
                if (leftEdgeSelected)
                {
                    part = EdgePart.TopLeft;
                }
                else if (rightEdgeSelected)
                {
                    part = EdgePart.TopRight;
                }
                else
                {
                    part = EdgePart.Top;
                }
            }
            else if (bottomEdgeSelected)
            {
                if (leftEdgeSelected)
                {
                    part = EdgePart.BottomLeft;
                }
                else if (rightEdgeSelected)
                {
                    part = EdgePart.BottomRight;
                }
                else
                {
                    part = EdgePart.Bottom;
                }
            }
            else if (leftEdgeSelected)
            {
                part = EdgePart.Left;
            }
            else if (rightEdgeSelected)
            {
                part = EdgePart.Right;
            }
            else if (IsInSelectedArea(current))
            {
                part = EdgePart.Inside;
            }
            this.SelectedPart = part;
            // Updates the cursor as a side effect, so hovering shows the matching resize or move
            // arrow.
            Cursor = this.SelectedCursor;
            return part;
        }
        protected void DeltaMove(ref Point current)
        {
            // Get the mouse delta point.
            var mouseDelta = new Point(current.X - MouseStart.X, current.Y - MouseStart.Y);

            // Clean up rounding errors.
            if (System.Math.Abs(mouseDelta.X) < 0.0001)
                mouseDelta.X = 0.0;

            if (System.Math.Abs(mouseDelta.Y) < 0.0001)
                mouseDelta.Y = 0.0;

            // If the point didn't move, we are done.
            if (mouseDelta.X == 0 && mouseDelta.Y == 0)
                return;

            DeltaMove(ref mouseDelta, this.OriginalAreaStart.TopLeft);
        }
        protected void DeltaSize(ref Point current)
        {
            // Get the mouse delta point.
            var mouseDelta = new Point(current.X - MouseStart.X, current.Y - MouseStart.Y);

            // Clean up rounding errors.
            if (System.Math.Abs(mouseDelta.X) < 0.0001)
                mouseDelta.X = 0.0;

            if (System.Math.Abs(mouseDelta.Y) < 0.0001)
                mouseDelta.Y = 0.0;

            // If the point didn't move, we are done.
            if (mouseDelta.X == 0 && mouseDelta.Y == 0)
                return;

            // The resize uses the edge chosen at hover time, which MouseDown recorded before
            // switching to Resize.
            DeltaSize(ref mouseDelta, this.SelectedPart);
        }
        /// <summary>
        /// Records the mouse position at which a move or resize starts.
        /// </summary>
        /// <param name="currentMousePos">The mouse position in image space</param>
        protected virtual void RecordStartPosition(Point currentMousePos)
        {
            MouseStart = currentMousePos;
        }
        /// <summary>
        /// Override and return false to allow moving only; a press on an edge then leaves the mode
        /// at Drawn.
        /// </summary>
        protected virtual bool CanResizeArea()
        {
            return true;
        }
        #region Mouse Event Handlers
        public override void MouseMove(MouseEventArgs e)
        {
            if (this.EditorVisual == null)
                return;

            if (this.ImageViewer == null || NORVOLOR.Mustang.Controls.ImageViewers.ImageViewer.GetLocked(this.ImageViewer))
                return;

            // While a new rectangle is being drawn the base tool handles drawing, and hit-testing
            // is skipped.
            if (Dragging)
            {
                base.MouseMove(e);
                return;
            }
            else
            {
                Point current = e.GetPosition(EditorVisual);
                current = GetTransformedPosition(current);

                switch (EditMode)
                {
                    case EditingMode.Drawn:
                        // While only hovering, the part under the pointer is tracked so that the
                        // next press knows whether to move or resize.
                        this.SelectedPart = this.EdgeSelected(current);
                        break;
                    case EditingMode.Move:
                        DeltaMove(ref current);
                        break;
                    case EditingMode.Resize:
                        DeltaSize(ref current);
                        break;
                    default:
                        break;
                }
                e.Handled = true;
            }
        }
        public override void MouseDown(MouseButtonEventArgs e)
        {
            if (this.EditorVisual == null)
                return;

            if (this.ImageViewer == null || NORVOLOR.Mustang.Controls.ImageViewers.ImageViewer.GetLocked(this.ImageViewer))
                return;

            // A press outside any part of a drawn rectangle does nothing here; a new rectangle is
            // drawn only when the mode is not Drawn.
            if (EditMode == EditingMode.Drawn)
            {
                if (this.SelectedPart != EdgePart.None)
                {
                    Point current = e.GetPosition(this.EditorVisual);
                    Point currentImageCoords = GetTransformedPosition(current);
                    RecordStartPosition(currentImageCoords);
                    if (SelectedPart == EdgePart.Inside)
                        EditMode = EditingMode.Move;
                    else if (CanResizeArea())
                        EditMode = EditingMode.Resize;

                    // Be sure to capture the mouse so that the MouseUp event will be received by THIS EditorTool
                    ImageViewer.CaptureMouse();

                    e.Handled = true;
                }
            }
            else
                base.MouseDown(e);
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            if (this.EditorVisual == null)
                return;

            if (this.ImageViewer == null || NORVOLOR.Mustang.Controls.ImageViewers.ImageViewer.GetLocked(this.ImageViewer))
                return;

            if (Dragging)
                base.MouseUp(e);
            else
            {
                Point current = e.GetPosition(EditorVisual);
                current = GetTransformedPosition(current);

                var resizingMode = EditMode;
                switch (resizingMode)
                {
                    case EditingMode.Resize:
                        DeltaSize(ref current);
                        // A resize can drag one edge past the opposite edge, so the corners are
                        // reordered before editing continues.
                        NormalisePoints();
                        break;
                    case EditingMode.Move:
                        DeltaMove(ref current);
                        break;
                    default:
                        break;
                }
            }
            // Also runs after a finished draw, so any tool that completes a drag ends in Drawn
            // mode.
            ImageViewer.ReleaseMouseCapture();

            EditMode = EditingMode.Drawn;
            e.Handled = true;
        }

        protected Point GetTransformedPosition(Point arg)
        {
            // Returns the origin when no transform exists, so every hit-test is then made at
            // (0,0).
            if (this.Transform == null)
                return new Point();

            // Screen to image space; Inverse is null for a non-invertible transform, such as one
            // with zero scale.
            return Transform.Inverse.Transform(arg);
        }
        #endregion
    }
}
