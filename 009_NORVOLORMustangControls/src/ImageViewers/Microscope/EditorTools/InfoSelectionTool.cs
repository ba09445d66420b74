/*
 * Tracks the pointer over the displayed image and turns single left-button presses inside the
 * scanned area into point selections. MouseMove keeps the viewer's shadow cursor on the pointer
 * and sets the cursor shape. While a drag is active, each move replaces the selection with a new
 * PointRegion. MouseDown filters the press, captures the mouse, optionally starts a drag, passes
 * the press position to the strategy and sets SelectedRegion. MouseUp releases capture, resets the
 * shadow cursor to (-1,-1) and calls OnSelectionComplete. IsPointWithinImageRegion decides
 * "inside" by testing the acquisition area's chord list.
 */
using NORVOLOR.Mustang.Controls.ImageViewers;
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Data.Regions;
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    /// <summary>
    /// A tool to display the location of the cursor as it moves over the displayed image.
    /// </summary>
    /// <remarks>This tool also reports the value of the pixel underlying the cursor location; however,
    /// it does not report the actual data value, but rather the display value, which will have been
    /// calculated according to the current settings in the ImageViewer's Statistics object.</remarks>
    public class InfoSelectionTool : SelectionEditorTool
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The default strategy is used with dragging off, so a press selects one point and later
        /// moves do not change it.
        /// </summary>
        public InfoSelectionTool()
            : this(new DefaultImageInfoSelectionStrategy(), false)
        {
        }

        /// <summary>
        /// The same instance is passed to the base constructor; this copy is used for the enabled
        /// check, the drag-start notification and the pixel position.
        /// </summary>
        private readonly IImageInfoSelectionStrategy strategy;

        /// <summary>
        /// Holds the transformed position of the last accepted press; UpdateState reads it, so it
        /// must be assigned first.
        /// </summary>
        private System.Windows.Point currentSelectedposition;
        /// <summary>
        /// Set only in the constructor; it decides whether MouseDown turns on Dragging.
        /// </summary>
        private bool activateDragging;

        public InfoSelectionTool(IImageInfoSelectionStrategy strategy, bool activateDragging)
            : base(strategy)
        {
            this.strategy = strategy;
            this.activateDragging = activateDragging;
        }

        public override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);
            // Key events are marked handled after the base handling, so they stop at this tool.
            e.Handled = true;
        }

        public override void KeyUp(KeyEventArgs e)
        {
            base.KeyUp(e);
            e.Handled = true;
        }

        public override void MouseLeave(MouseEventArgs e)
        {
            // Sets the shadow cursor to (-1,-1), the same value MouseUp writes when a press ends.
            this.ImageViewer.ShadowCursorPosition = new Point(-1, -1);
        }

        public override void MouseMove(MouseEventArgs e)
        {
                // The shadow cursor is updated before any checks, so it follows the pointer even
                // when selection is disabled or the pointer is off the scanned area.
                Point pointerPosition = GetTransformedPosition(e.GetPosition(EditorVisual));
                ImageViewer.ShadowCursorPosition = pointerPosition;
            if (strategy.IsSelectionEnabled)
            {
                if (IsPointWithinImageRegion(pointerPosition))
                {
                    Cursor = SelectionCursor;

                    if (Dragging)
                    {
                        PointRegion region = new PointRegion(pointerPosition);
                        SelectedRegion = region;
                        e.Handled = true;
                    }
                }
                else
                {
                    Cursor = Cursors.No;
                }
            }
            else 
            {
                Cursor = Cursors.No;
            }
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            // Only a single left click with selection enabled goes on; a double click (ClickCount
            // 2) returns here.
            if (null == EditorVisual || null == ImageViewer || e.ChangedButton != MouseButton.Left ||
                !SelectionStrategy.IsSelectionEnabled || 
                e.ClickCount > 1)
                return;
            
                currentSelectedposition = GetTransformedPosition(e.GetPosition(EditorVisual));
                if (!IsPointWithinImageRegion(currentSelectedposition))
                    return;
                Log.DebugFormat("MouseDown - left button clicked {0}", currentSelectedposition);
                // Capturing the mouse lets MouseUp arrive even when the button is released outside
                // the viewer.
                ImageViewer.CaptureMouse();

                if (activateDragging)
                {
                    Dragging = true;
                    strategy.OnDragStarted();
                }
                UpdateState(e);
                PointRegion region = new PointRegion(currentSelectedposition);
                SelectedRegion = region;
                e.Handled = true;
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            // This runs on any button release, whether or not MouseDown accepted a press, and
            // calls OnSelectionComplete each time.
            ImageViewer.ReleaseMouseCapture();
            Dragging = false;
            ImageViewer.ShadowCursorPosition = new Point(-1, -1);
            OnSelectionComplete();
        }

        protected override bool IsPointWithinImageRegion(Point point)
        {
            if (ImageViewer.DisplayImage == null || ImageViewer.DisplayImage.ImageData == null)
                return false;

            // Only a ScannedAreaOfInterest has chords to test; any other acquisition area counts
            // as outside.
            ScannedAreaOfInterest scannedArea = ImageViewer.DisplayImage.ImageData.AcquisitionArea as ScannedAreaOfInterest;
            if (scannedArea == null)
                return false;

            // check each chord for overlapping
            double pixelSize = scannedArea.ChordList.PixelSize;
            Point offset = scannedArea.ChordList.Offset;
            // Example: pixelSize 0.5, offset (10,20), point (11.2,21.9) gives x=(int)(1.2/0.5)=2
            // and y=(int)(1.9/0.5)=3. The cast truncates toward zero, so an offset of -0.4 also
            // maps to column 0.
            int x = (int)((point.X - offset.X) / pixelSize);
            int y = (int)((point.Y - offset.Y) / pixelSize);
            foreach (Chord chord in scannedArea.ChordList)
            {
                if (chord.Y == y)
                {
                    // A chord covers columns X through X+Length-1; for example, X=5 and Length=3
                    // covers 5, 6 and 7.
                    if (x >= chord.X && chord.X + chord.Length > x)
                        return true;
                }
            }

            return false;
        }

        private void UpdateState(MouseEventArgs e)
        {
            // Update the pixel position, if applicable.
            if (strategy != null)
                strategy.SetPixelPosition(currentSelectedposition);

            // Update the cursor location (this is different from the pixel position since
            // the mouse button may be pressed while the selection is being moved).
            System.Windows.Point position = GetTransformedPosition(e.GetPosition(EditorVisual));
            this.ImageViewer.ShadowCursorPosition = position;
        }
        protected FrameworkElement ImageViewerAsFrameworkElement => ImageViewer;

        public override void OnQueryCursor(QueryCursorEventArgs e)
        {
            base.OnQueryCursor(e);  
        }
    }
}
