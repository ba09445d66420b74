/*
 * Keeps a rectangular selection in the microscope image viewer tied to a MapAreaCalculator's
 * ActualMapArea, in both directions. Changes from outside, such as a new ActualMapArea, a change
 * to its ScreenRegion or a new DisplayImage in the viewer, arrive through property-change
 * subscriptions and end in DrawMapArea. DrawMapArea creates the selection region when needed and
 * copies the map area's screen rectangle into it. Mouse drags go the other way:
 * RecordStartPosition saves the area into OriginalAreaStart, then DeltaMove or DeltaSize turn the
 * total mouse delta into pixel-snapped rectangles, which the calculator checks and applies before
 * the selection is refreshed. Nothing is redrawn while the viewer is locked, and Dispose releases
 * the three subscriptions and the calculator.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using NORVOLOR.Mustang.AcquisitionCoordination.Calculators;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.Data.Regions;
using NORVOLOR.Mustang.ReactiveExtensions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    /// <summary>
    /// Selection tool whose geometry lives in the calculator's map area: MapArea.ChordRegion is
    /// used for hit tests and sizes, and MapArea.ScreenRegion for what is drawn.
    /// </summary>
    public sealed class CalculatorRectangleSelectionEditorTool : MoveResizeRectangleSelectEditorToolBase, IDisposable
    {
        /// <summary>
        /// Supplies the map area and does all snapping, validation, moving and resizing; Dispose
        /// sets it to null, after which MapArea returns null.
        /// </summary>
        private MapAreaCalculator calculator;
        /// <summary>
        /// Watches the calculator for a replaced ActualMapArea and is kept until Dispose.
        /// </summary>
        private IDisposable calculatorPropertyChangedSubscription;
        /// <summary>
        /// Watches the current ActualMapArea's ScreenRegion; it is replaced whenever
        /// InitialiseMapArea runs, so only one map area is observed at a time.
        /// </summary>
        private IDisposable mapAreaPropertyChangedSubscription;
        /// <summary>
        /// Watches the viewer's DisplayImage; DrawMapArea creates it while no selection region
        /// exists yet.
        /// </summary>
        private IDisposable displayRectangleChangedSubscription;
        /// <summary>
        /// Makes sure Dispose releases the subscriptions only once.
        /// </summary>
        private bool disposed;

        #region Constructors

        /// <summary>
        /// Both constructors do the same two steps: draw any existing map area, then listen for the
        /// calculator replacing it.
        /// </summary>
        public CalculatorRectangleSelectionEditorTool(ISelectionStrategy strategy, MapAreaCalculator mapCalculator)
            : base(strategy)
        {
            calculator = mapCalculator;
            // Subscribes to the current map area and tries to draw it; DrawMapArea returns false
            // while ImageViewer is null or locked, so at construction this may only set up the
            // subscription.
            InitialiseMapArea();
            SubscribeToMapAreaCalculatorEvents();
        }

        /// <summary>
        /// Same setup as the other constructor, but uses the base class's parameterless constructor
        /// instead of a given selection strategy.
        /// </summary>
        public CalculatorRectangleSelectionEditorTool(MapAreaCalculator mapCalculator)
            : base()
        {
            calculator = mapCalculator;
            InitialiseMapArea();
            SubscribeToMapAreaCalculatorEvents();
        }
        #endregion

        #region CalculatorPropertyChanged
        private void SubscribeToMapAreaCalculatorEvents()
        {
            // Only changes to ActualMapArea reach OnCalculatorMapAreaChanged; other calculator
            // properties are filtered out.
            calculatorPropertyChangedSubscription = WeakObservable.FromWeakPropertyChanged(calculator)
                .WherePropertyIs("ActualMapArea")
                .Subscribe(OnCalculatorMapAreaChanged);
        }

        private void SubscribeToMapAreaEvents()
        {
            // The old subscription belongs to the map area being replaced, so it is disposed
            // first; otherwise an old area's ScreenRegion could still redraw this selection.
            if (mapAreaPropertyChangedSubscription != null)
            {
                mapAreaPropertyChangedSubscription.Dispose();
                mapAreaPropertyChangedSubscription = null;
            }
            // With no map area there is nothing to watch, so the field stays null until the next
            // call.
            if (calculator.ActualMapArea != null)
            {
                // ScreenRegion changes pass through Choke with a 100 ms window before they reach
                // OnMapAreaScreenLayoutChanged.
                mapAreaPropertyChangedSubscription = WeakObservable.FromWeakPropertyChanged(calculator.ActualMapArea)
                    .WherePropertyIs("ScreenRegion")
                    .Choke(TimeSpan.FromMilliseconds(100))
                    .Subscribe(OnMapAreaScreenLayoutChanged);
            }
        }
        /// <summary>
        /// Runs when the calculator replaces its map area. It is ignored while there is no viewer
        /// or the viewer is locked, and in that case the ScreenRegion subscription is not moved to
        /// the new area.
        /// </summary>
        private void OnCalculatorMapAreaChanged(PropertyChangedEventArgs e)
        {
            if (ImageViewer == null || ImageViewer.GetLocked(ImageViewer))
            {
                return;
            }
            
            InitialiseMapArea();
        }
        /// <summary>
        /// Points the ScreenRegion subscription at the current map area, then draws; EditMode
        /// becomes Drawn only when DrawMapArea reports success and is otherwise left unchanged.
        /// </summary>
        private void InitialiseMapArea()
        {
            SubscribeToMapAreaEvents();
            if (DrawMapArea())
            {
                EditMode = EditingMode.Drawn;
            }
        }

        /// <summary>
        /// Gets the MapArea for this RectangleSelectEditorTool.
        /// </summary>
        public MapArea MapArea
        {
            get
            {
                // Returns null after Dispose as well as when the calculator has no map area, so
                // callers must handle null in both cases.
                if (calculator == null)
                {
                    return null;
                }
                return calculator.ActualMapArea;
            }
        }

        /// <summary>
        /// Redraws only while SelectedPart is None, so a layout change does not replace the
        /// rectangle in the middle of a drag. BeginInvoke queues the redraw to run later on the
        /// Dispatcher's thread.
        /// </summary>
        private void OnMapAreaScreenLayoutChanged(PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (SelectedPart == EdgePart.None)
            {
                Dispatcher.BeginInvoke(new Action(() => DrawMapArea()));
            }
        }
        #endregion CalculatorPropertyChanged

        /// <summary>
        /// Returns false and draws nothing when there is no map area, or when the viewer is missing
        /// or locked. Otherwise it returns true, even when no image is shown yet and SelectedRegion
        /// is still null.
        /// </summary>
        private bool DrawMapArea()
        {
            if (calculator == null || calculator.ActualMapArea == null)
            {
                return false;
            }
            
            if (ImageViewer == null || ImageViewer.GetLocked(ImageViewer))
            {
                return false;
            }

            // The region is created only once; later calls just refresh its rectangle. Until an
            // image is shown, the DisplayImage subscription lets the first image trigger its
            // creation.
            if (SelectedRegion == null)
            {
                // The earlier DisplayImage subscription is disposed first, so only one handler is
                // attached however often this branch runs.
                if (displayRectangleChangedSubscription != null)
                {
                    displayRectangleChangedSubscription.Dispose();
                    displayRectangleChangedSubscription = null;
                }
                displayRectangleChangedSubscription = WeakObservable.FromWeakPropertyChanged(ImageViewer)
                    .WherePropertyIs("DisplayImage")
                    .Subscribe(OnDisplayImageChanged);

                if (ImageViewer.DisplayImage != null)
                {
                    // The image bounds are given to the calculator before the region is built from
                    // the map area.
                    CalculateImageRegion();
                    SelectedRegion = new StepRectangleRegion(calculator.ActualMapArea);
                }
            }

            // Copies the current ScreenRegion into the selection; this does nothing while
            // SelectedRegion is null.
            CalculateSelectionRectangle();
            return true;
        }

        /// <summary>
        /// A new display image can have a different physical extent, so the extent is recalculated
        /// before redrawing; if this is the first image, the redraw also creates the selection
        /// region.
        /// </summary>
        private void OnDisplayImageChanged(PropertyChangedEventArgs args)
        {
            CalculateImageRegion();
            DrawMapArea();
        }

        /// <summary>
        /// Does nothing when the viewer, the image or its data is missing, and ImageBoundingExtent
        /// then keeps its old value.
        /// </summary>
        private void CalculateImageRegion()
        {
            if (ImageViewer != null && ImageViewer.DisplayImage != null)
            {
                var data = ImageViewer.DisplayImage.ImageData;
                if (data == null)
                {
                    return;
                }
                // Width and height are pixel counts times PixelSize: Offset (10, 20), 512 by 256
                // pixels and PixelSize 0.5 give Rect(10, 20, 256, 128).
                var pixelSize = data.PixelSize;
                calculator.ImageBoundingExtent = new Rect(data.Offset.X, data.Offset.Y,
                                                         data.ImageWidth * pixelSize, data.ImageHeight * pixelSize);
            }
        }

        #region IDisposable Members
        // Implement IDisposable.
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the three subscriptions and drops the calculator; any later call finds disposed
        /// set and does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    if (displayRectangleChangedSubscription != null)
                    {
                        displayRectangleChangedSubscription.Dispose();
                        displayRectangleChangedSubscription = null;
                    }
                    if (mapAreaPropertyChangedSubscription != null)
                    {
                        mapAreaPropertyChangedSubscription.Dispose();
                        mapAreaPropertyChangedSubscription = null;
                    }
                    if (calculatorPropertyChangedSubscription != null)
                    {
                        calculatorPropertyChangedSubscription.Dispose();
                        calculatorPropertyChangedSubscription = null;
                    }

                    // From here on MapArea returns null, while the move and resize methods use
                    // calculator directly, so they must not be called after Dispose.
                    calculator = null;
                }
                // Note disposing has been done.
                disposed = true;
            }
        }
        #endregion
        #region Resizing
        /// <summary>
        /// Resizes with the bottom-right corner of OriginalAreaStart held fixed; delta is the total
        /// movement since the drag began. Returns false for a zero delta, a negative size or an
        /// unchanged size, and true otherwise, even when CanResize refuses the rectangle.
        /// </summary>
        public bool ResizeTopLeft(ref Point delta)
        {
            if (delta.X == 0 && delta.Y == 0)
            {
                return false;
            }

            // Example: a 100 by 80 start with delta (-10, -5) gives width 110 and height 85 before
            // snapping.
            double width = calculator.SnapToPixelSize(OriginalAreaStart.Width - delta.X);
            double height = calculator.SnapToPixelSize(OriginalAreaStart.Height - delta.Y);
            // With a locked aspect ratio, the top edge drives the width from the height; the left
            // edge and the top-left corner drive the height from the width.
            if (MapArea.LockAspectRatio)
            {
                if (SelectedPart == EdgePart.Top)
                {
                    width = calculator.SnapToPixelSize(height * MapArea.AspectRatio);
                }
                else
                {
                    height = calculator.SnapToPixelSize(width / MapArea.AspectRatio);
                }
            }
            // Dragging past the opposite edge gives a negative size, which is refused rather than
            // flipped.
            if (width < 0 || height < 0)
            {
                return false;
            }

            // If the width or height haven't actually changed, don't resize.
            if (MapArea.ChordRegion.Rectangle.Width == width && MapArea.ChordRegion.Rectangle.Height == height)
            {
                return false;
            }

            // Calculate new topleft corner and size
            double leftX = OriginalAreaStart.Right - width;
            // With the start at (0, 0), left = 100 - 110 = -10 and top = 80 - 85 = -5, which keeps
            // the bottom-right corner at (100, 80).
            double topY = OriginalAreaStart.Bottom - height;
            
            Rect newArea = new Rect(leftX, topY, width, height);
            // CanResize takes the rectangle by reference and may change it before Resize applies
            // it.
            if (calculator.CanResize(ref newArea))
            {
                Resize(ref newArea);

                // Resize may change the size to keep the aspect ratio, so the top-left is worked
                // out again from the resulting size; the area is moved only if it has drifted from
                // the fixed bottom-right corner.
                if (MapArea.LockAspectRatio)
                {
                    //Validate that the new topLeft position calculated by resize has not changed.
                    Rect maR = MapArea.ChordRegion.Rectangle;
                    leftX = OriginalAreaStart.Right - maR.Width;
                    topY = OriginalAreaStart.Bottom - maR.Height;
                    if (leftX != maR.Left || topY != maR.Top)
                    {
                        calculator.MoveArea(leftX, topY);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Keeps the top-left of OriginalAreaStart fixed, so only the size changes and no position
        /// fix is needed afterwards; the return rules are the same as in ResizeTopLeft.
        /// </summary>
        public bool ResizeBottomRight(ref Point delta)
        {
            if (delta.X == 0 && delta.Y == 0)
            {
                return false;
            }

            double width = calculator.SnapToPixelSize(OriginalAreaStart.Width + delta.X);
            double height = calculator.SnapToPixelSize(OriginalAreaStart.Height + delta.Y);
            if (MapArea.LockAspectRatio)
            {
                // Only the bottom edge drives the width from the height; the right edge and the
                // bottom-right corner drive the height from the width.
                if (SelectedPart == EdgePart.Bottom)
                {
                    width = calculator.SnapToPixelSize(height * MapArea.AspectRatio);
                }
                else
                {
                    height = calculator.SnapToPixelSize(width / MapArea.AspectRatio);
                }
            }
            if (width < 0 || height < 0)
            {
                return false;
            }

            // If the width or height haven't actually changed, don't resize.
            if (MapArea.ChordRegion.Rectangle.Width == width && MapArea.ChordRegion.Rectangle.Height == height)
            {
                return false;
            }

            Rect newArea = new Rect(OriginalAreaStart.TopLeft, new Size(width, height));
            if (calculator.CanResize(ref newArea))
            {
                Resize(ref newArea);
            }

            return true;
        }

        /// <summary>
        /// Keeps the bottom-left fixed: the width grows with positive delta.X and the height with
        /// negative delta.Y. For example, a 100 by 80 start at (0, 0) with delta (10, -5) gives 110
        /// by 85 and top -5.
        /// </summary>
        public bool ResizeTopRight(ref Point delta)
        {
            if (delta.X == 0 && delta.Y == 0)
            {
                return false;
            }

            double width = calculator.SnapToPixelSize(OriginalAreaStart.Width + delta.X);
            double height = calculator.SnapToPixelSize(OriginalAreaStart.Height - delta.Y);
            if (MapArea.LockAspectRatio)
            {
                if (SelectedPart == EdgePart.Top)
                {
                    width = calculator.SnapToPixelSize(height * MapArea.AspectRatio);
                }
                else
                {
                    height = calculator.SnapToPixelSize(width / MapArea.AspectRatio);
                }
            }
            if (width < 0 || height < 0)
            {
                return false;
            }

            // If the width or height haven't actually changed, don't resize.
            if (MapArea.ChordRegion.Rectangle.Width == width && MapArea.ChordRegion.Rectangle.Height == height)
            {
                return false;
            }

            // Calculate new topleft corner and size
            double leftX = OriginalAreaStart.Left;
            double topY = OriginalAreaStart.Bottom - height;
            
            Rect newArea = new Rect(leftX, topY, width, height);
            if (calculator.CanResize(ref newArea))
            {
                Resize(ref newArea);

                // Only the top is worked out again after Resize, because the left edge is the
                // fixed one.
                if (MapArea.LockAspectRatio)
                {
                    //Validate that the new topLeft position calculated by resize has not changed.
                    Rect maR = MapArea.ChordRegion.Rectangle;
                    topY = OriginalAreaStart.Bottom - maR.Height;
                    if (leftX != maR.Left || topY != maR.Top)
                    {
                        calculator.MoveArea(leftX, topY);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Keeps the top-right fixed: the width grows with negative delta.X and the height with
        /// positive delta.Y.
        /// </summary>
        public bool ResizeBottomLeft(ref Point delta)
        {
            if (delta.X == 0 && delta.Y == 0)
            {
                return false;
            }

            double width = calculator.SnapToPixelSize(OriginalAreaStart.Width - delta.X);
            double height = calculator.SnapToPixelSize(OriginalAreaStart.Height + delta.Y);
            if (MapArea.LockAspectRatio)
            {
                if (SelectedPart == EdgePart.Bottom)
                {
                    width = calculator.SnapToPixelSize(height * MapArea.AspectRatio);
                }
                else
                {
                    height = calculator.SnapToPixelSize(width / MapArea.AspectRatio);
                }
            }
            if (width < 0 || height < 0)
            {
                return false;
            }

            // If the width or height haven't actually changed, don't resize.
            if (MapArea.ChordRegion.Rectangle.Width == width && MapArea.ChordRegion.Rectangle.Height == height)
            {
                return false;
            }

            // Calculate new topleft corner and size
            double leftX = OriginalAreaStart.Right - width;
            double topY = OriginalAreaStart.Top;
            
            Rect newArea = new Rect(leftX, topY, width, height);
            if (calculator.CanResize(ref newArea))
            {
                Resize(ref newArea);

                if (MapArea.LockAspectRatio)
                {
                    //Validate that the new topLeft position calculated by resize has not changed.
                    Rect maR = MapArea.ChordRegion.Rectangle;
                    // Only the left is worked out again; the top stays at the original top.
                    leftX = OriginalAreaStart.Right - maR.Width;
                    if (leftX != maR.Left || topY != maR.Top)
                    {
                        calculator.MoveArea(leftX, topY);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Under a locked aspect ratio, changes one part of a corner-drag delta so the drag follows
        /// the ratio. deltaAR is the X movement that matches delta.Y, and deltaYAR is the Y
        /// movement that matches delta.X. Does nothing when the ratio is unlocked, the delta is
        /// zero, or SelectedPart is not a corner.
        /// </summary>
        public void ModifyForAspectRatio(ref Point delta)
        {
            if (delta.X == 0 && delta.Y == 0)
            {
                return;
            }
            
            if (MapArea.LockAspectRatio)
            {
                double deltaAR = delta.Y * MapArea.AspectRatio;
                double deltaYAR = delta.X / MapArea.AspectRatio;

                switch (SelectedPart)
                {
                    case EdgePart.TopLeft:
                        switch (GetVectorDirection(ref delta))
                        {
                            case VectorDirection.SouthEast:
                            case VectorDirection.NorthWest:
                                // The part that moves further wins. Example with AspectRatio 2 and
                                // delta (-10, -3): NorthWest, deltaAR = -6, deltaYAR = -5; since
                                // -10 < -6, Y becomes -5, giving (-10, -5).
                                if (delta.X < deltaAR)
                                {
                                    delta.Y = deltaYAR;
                                }
                                else
                                {
                                    delta.X = deltaAR;
                                }
                                break;
                            // These directions move X and Y in ways that make the corner grow on
                            // one axis and shrink on the other, so one part is simply taken from
                            // the other.
                            case VectorDirection.NorthEast:
                                delta.X = deltaAR;
                                break;
                            case VectorDirection.SouthWest:
                                delta.Y = deltaYAR;
                                break;
                        }
                        break;

                    // At the top-right corner, growth means +X together with -Y, so the matching
                    // movements have a minus sign.
                    case EdgePart.TopRight:
                        switch (GetVectorDirection(ref delta))
                        {
                            case VectorDirection.NorthWest:
                                delta.X = -deltaAR;
                                break;
                            case VectorDirection.NorthEast:
                            case VectorDirection.SouthWest:
                                if (delta.X > -deltaAR)
                                {
                                    delta.Y = -deltaYAR;
                                }
                                else
                                {
                                    delta.X = -deltaAR;
                                }
                                break;
                            case VectorDirection.SouthEast:
                                delta.Y = -deltaYAR;
                                break;
                        }
                        break;
                    // At the bottom-left corner, growth means -X together with +Y, so here too the
                    // matching movements are negated.
                    case EdgePart.BottomLeft:
                        switch (GetVectorDirection(ref delta))
                        {
                            case VectorDirection.NorthWest:
                                delta.Y = -deltaYAR;
                                break;
                            case VectorDirection.NorthEast:
                            case VectorDirection.SouthWest:
                                if (delta.X < -deltaAR)
                                {
                                    delta.Y = -deltaYAR;
                                }
                                else
                                {
                                    delta.X = -deltaAR;
                                }
                                break;
                            case VectorDirection.SouthEast:
                                delta.X = -deltaAR;
                                break;
                        }
                        break;
                    // At the bottom-right corner, growth means +X together with +Y, the same signs
                    // as the ratio, as at the top-left.
                    case EdgePart.BottomRight:
                        switch (GetVectorDirection(ref delta))
                        {
                            case VectorDirection.SouthEast:
                            case VectorDirection.NorthWest:
                                if (delta.X > deltaAR)
                                {
                                    delta.Y = deltaYAR;
                                }
                                else
                                {
                                    delta.X = deltaAR;
                                }
                                break;
                            case VectorDirection.NorthEast:
                                delta.Y = deltaYAR;
                                break;
                            case VectorDirection.SouthWest:
                                delta.X = deltaAR;
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Picks the calculator operation by handle: ResizeHeight for the top and bottom edges,
        /// ResizeWidth for the left and right edges and for corners under a locked ratio, and
        /// Resize otherwise. Each takes the rectangle by reference.
        /// </summary>
        private void Resize(ref Rect newArea)
        {
            if (SelectedPart == EdgePart.Top || SelectedPart == EdgePart.Bottom)
            {
                calculator.ResizeHeight(ref newArea);
            }
            else if (SelectedPart == EdgePart.Left || SelectedPart == EdgePart.Right)
            {
                calculator.ResizeWidth(ref newArea);
            }
            else if (MapArea.LockAspectRatio)
            {
                calculator.ResizeWidth(ref newArea);
            }
            else
            {
                calculator.Resize(ref newArea);
            }
        }

        /// <summary>
        /// Quadrant of a drag delta on screen, where North means negative Y.
        /// </summary>
        private enum VectorDirection
        {
            NorthEast,
            SouthEast,
            SouthWest,
            NorthWest
        }

        /// <summary>
        /// Work out which of the four directions the mouse is dragging the image.
        /// </summary>
        private static VectorDirection GetVectorDirection(ref Point delta)
        {
            // Zero counts as positive on both axes: (0, 0) and (5, 0) give SouthEast, (0, -5)
            // gives NorthEast and (-3, 0) gives SouthWest.
            VectorDirection vectorDirection = VectorDirection.SouthEast;
            if (delta.X < 0 && delta.Y < 0)
            {
                vectorDirection = VectorDirection.NorthWest;
            }
            else if (delta.X < 0 && delta.Y >= 0)
            {
                vectorDirection = VectorDirection.SouthWest;
            }

            if (delta.X >= 0 && delta.Y < 0)
            {
                vectorDirection = VectorDirection.NorthEast;
            }
            return vectorDirection;
        }
        #endregion Resizing
        /// <summary>
        /// Returns None when there is no chord region. Otherwise the base overload tests the chord
        /// region's bounding box, with a tolerance made by mapping a 10 by 10 box through
        /// Transform.Inverse.
        /// </summary>
        protected override EdgePart EdgeSelected(Point current)
        {
            var edgePart = EdgePart.None;
            if (MapArea == null || MapArea.ChordRegion == null)
            {
                return edgePart;
            }

            if ((calculator != null) && (calculator.LockedParameter == LockedParameterType.RegionOverlap) && IsInSelectedArea(current))
            {
                edgePart = EdgePart.Inside;
            }

            var original = MapArea.ChordRegion.BoundingBox;

            var originalEdgeTolerance = Transform.Inverse.TransformBounds(new Rect(new Point(0, 0), new Size(10, 10)));
            return this.EdgeSelected(current, original, originalEdgeTolerance);
        }

        /// <summary>
        /// Tests against the chord region's rectangle, the same rectangle that RecordStartPosition
        /// saves.
        /// </summary>
        protected override bool IsInSelectedArea(Point current)
        {
            var mapArea = MapArea.ChordRegion;
            return mapArea != null && mapArea.Rectangle.Contains(current);
        }

        /// <summary>
        /// Saves the chord rectangle when a drag starts; every later move and resize adds the total
        /// mouse delta to this OriginalAreaStart, so each step starts from here and not from the
        /// previous step.
        /// </summary>
        protected override void RecordStartPosition(Point currentMousePos)
        {
            base.RecordStartPosition(currentMousePos);

            Rect chordRegion = MapArea.ChordRegion.Rectangle;
            OriginalAreaStart = new Rect(chordRegion.TopLeft, chordRegion.Size);
        }

        /// <summary>
        /// The new top-left is the start's top-left plus the delta. CanMove takes it by reference,
        /// and the area is moved and the selection refreshed only when CanMove returns true.
        /// </summary>
        protected override void DeltaMove(ref Point mouseDelta, Point originalTopLeft)
        {
            Point newTl = OriginalAreaStart.TopLeft;
            newTl.Offset(mouseDelta.X, mouseDelta.Y);
            if (calculator.CanMove(ref newTl, true))
            {
                calculator.MoveArea(newTl);
                CalculateSelectionRectangle();
            }
        }

        /// <summary>
        /// Edge handles set the other axis of the delta to zero and reuse the corner method with
        /// the opposite corner fixed: Left and Top use ResizeTopLeft, Right and Bottom use
        /// ResizeBottomRight. Corner handles first adjust the delta to the aspect ratio. Any other
        /// part changes nothing.
        /// </summary>
        protected override void DeltaSize(ref Point mouseDelta, EdgePart selectedEdge)
        {
            bool resized = false;
            switch (SelectedPart)
            {
                case EdgePart.Left:
                    mouseDelta.Y = 0;
                    resized = ResizeTopLeft(ref mouseDelta);
                    break;
                case EdgePart.Right:
                    mouseDelta.Y = 0;
                    resized = ResizeBottomRight(ref mouseDelta);
                    break;
                case EdgePart.Top:
                    mouseDelta.X = 0;
                    resized = ResizeTopLeft(ref mouseDelta);
                    break;
                case EdgePart.Bottom:
                    mouseDelta.X = 0;
                    resized = ResizeBottomRight(ref mouseDelta);
                    break;
                case EdgePart.TopLeft:
                    ModifyForAspectRatio(ref mouseDelta);
                    resized = ResizeTopLeft(ref mouseDelta);
                    break;
                case EdgePart.BottomLeft:
                    ModifyForAspectRatio(ref mouseDelta);
                    resized = ResizeBottomLeft(ref mouseDelta);
                    break;
                case EdgePart.TopRight:
                    ModifyForAspectRatio(ref mouseDelta);
                    resized = ResizeTopRight(ref mouseDelta);
                    break;
                case EdgePart.BottomRight:
                    ModifyForAspectRatio(ref mouseDelta);
                    resized = ResizeBottomRight(ref mouseDelta);
                    break;
            }

            if (resized)
            {
                CalculateSelectionRectangle();
            }
        }

        /// <summary>
        /// Copies MapArea.ScreenRegion's rectangle into the drawn selection; does nothing when
        /// SelectedRegion is null or not a RectangleRegion, or when there is no map area.
        /// </summary>
        protected override void CalculateSelectionRectangle()
        {
            var selectedRegion = SelectedRegion as RectangleRegion;
            if (selectedRegion == null)
            {
                return;
            }

            if (MapArea != null)
            {
                selectedRegion.Rectangle = MapArea.ScreenRegion.Rectangle;
            }
        }
    }
}
