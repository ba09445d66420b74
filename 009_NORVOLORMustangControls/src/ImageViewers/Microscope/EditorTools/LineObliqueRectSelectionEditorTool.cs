/*
 * Lets the user draw and then edit an oblique rectangle around a centre line on the displayed
 * image, keeping the selected region and the strategy's view state in step. The strategy's
 * IsReadyForReconstruction picks the mouse mode: while it is false, mouse down and up draw a new
 * centre line; once it is true, MouseDown hit-tests the centre, the ends or the long edges, and
 * MouseMove and MouseUp drag that part. Every geometry change goes through CalculateSelectionLine,
 * which rebuilds the corners and writes the endpoints back to the view state. View-state property
 * changes come back in through debounced handlers. OnLoaded subscribes to viewer, view-state and
 * strategy events and OnUnloaded removes them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.Data.Regions;
using NORVOLOR.Mustang.Utilities;
using NORVOLOR.Mustang.Wds.Data;
using MathHelper = Microsoft.Research.DynamicDataDisplay.MathHelper;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public class LineObliqueRectSelectionEditorTool : SelectionEditorTool, ILineObliqueRectSelectionEditorTool
    {
        /// <summary>
        /// Lengths at or below this count as zero: it blocks the angle, length and position writes
        /// for a degenerate centre line, and it decides whether a release made a real line or a
        /// click.
        /// </summary>
        private const double EqualityCheckingTolerance = 0.0000001;
        /// <summary>
        /// The constructor's strategy seen through its two-stage interface; its
        /// IsReadyForReconstruction flag selects between drawing and editing throughout the class.
        /// </summary>
        private readonly ITwoStageSmartLineReconstructionStrategy lineObliqueRectStrategy;
        private ILineObliqueRectViewState viewState;

        /// <summary>
        /// Endpoints of the current centre line, in the coordinates GetTransformedPosition returns;
        /// the mouse, rotate, extend and mirror paths all rewrite them.
        /// </summary>
        private Point start;
        private Point end;

        /// <summary>
        /// Hit-test result set by MouseDown and cleared by ResetRegionAndEditFlags; MouseMove and
        /// MouseUp use it to decide which part of the rectangle is being dragged.
        /// </summary>
        private bool isOnCentreLine;
        private bool isOnEndOfCentreLine;
        private bool isOnRegionEdge;
        private bool isOnStartOfCentreLine;

        /// <summary>
        /// Rebuilt on each CalculateRectangle call: the centre line plus its two edges offset by
        /// half the thickness; MouseDown hit-tests against all three.
        /// </summary>
        private LineObliqueRectHelper centreLine;
        private LineObliqueRectHelper firstLine;
        private LineObliqueRectHelper secondLine;
        /// <summary>
        /// Anchor for a centre-line move; UpdateRegionPosition advances it on an axis only when
        /// that axis's move is accepted.
        /// </summary>
        private Point dragStart;
        /// <summary>
        /// Debounce handle shared by every view-state handler, so a newer change supersedes a
        /// pending one.
        /// </summary>
        private object throttleControlRedraw;
        /// <summary>
        /// Guards the mode and hit-test flags and the smart map id, and is handed to the debouncer
        /// with throttleControlRedraw.
        /// </summary>
        private object throttleLock;
        private Guid currentSmartMapId;
        private bool editingIsAllowed;
        /// <summary>
        /// Scales LineObliqueRectHelper.DragBoxSize into the upper limit for grab tolerances;
        /// InitialiseSectionLine sets it.
        /// </summary>
        private double dragPointTolerenceFactor;

        public LineObliqueRectSelectionEditorTool(ISelectionStrategy strategy)
            : base(strategy)
        {
            // Any other strategy type is rejected with ArgumentException, since every later step
            // uses the two-stage interface and its view state.
            if (strategy is ITwoStageSmartLineReconstructionStrategy)
            {
                lineObliqueRectStrategy = (ITwoStageSmartLineReconstructionStrategy)strategy;
                viewState = lineObliqueRectStrategy.LineObliqueRectViewState;
                // The strategy pulls the full scale deflection through this callback when it needs
                // it, so it reflects whatever image is displayed at that time.
                lineObliqueRectStrategy.FullScaleDeflectionCallBack = () => FullScaleDeflectionmm();
            }
            else
            {
                throw new ArgumentException("Strategy must be of the type ITwoStageSmartLineReconstructionStrategy");
            }

            throttleLock = new object();
        }

        /// <summary>
        /// Builds the starting region before hooking events, then decides the mode. A layer map
        /// with a visible layer, or an image of one of the listed types, starts in editing mode.
        /// </summary>
        protected override void OnLoaded()
        {
            InitialiseSectionLine();
            
            currentSmartMapId = lineObliqueRectStrategy.CurrentSmartMap?.Id ?? Guid.Empty;
            ImageViewer.PropertyChanged += ImageViewer_PropertyChanged;
            viewState.PropertyChanged += LineObliqueRectViewState_PropertyChanged;
            viewState.ObliqueRectViewStateUpdateRequired += LineObliqueRectViewState_ObliqueRectViewStateUpdateRequired;
            lineObliqueRectStrategy.PropertyChanged += LineObliqueRectStrategy_PropertyChanged;
            lineObliqueRectStrategy.IsReadyForReconstruction =  CheckLayerMapForVisibleMaps() || CheckForAllowedImageDataTypes();
            Cursor = Cursors.Hand;
        }

        private bool CheckLayerMapForVisibleMaps()
        {
            // Only a LayerMap with at least one visible layer counts; any other data, or no image,
            // gives false.
            if (ImageViewer.DisplayImage?.ImageData is LayerMap layerMap)
            {
                return layerMap.ImageLayers.Any(n => n.Visible);
            }
            return false;
        }

        private bool CheckForAllowedImageDataTypes()
        {
            var dataSource = ImageViewer.DisplayImage?.ImageData;
            return dataSource is ElectronImage ||
                   dataSource is WdsXrayMapImage ||
                   dataSource is XrayMapImage ||
                   dataSource is FlsMapImage ||
                   dataSource is QuantMapImage;
        }

        /// <summary>
        /// A non-empty smart map id is stored under the lock and restores the hand cursor if
        /// editing is active; losing the smart map clears the region.
        /// </summary>
        private void LineObliqueRectStrategy_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(lineObliqueRectStrategy.CurrentSmartMap))
            {
                Guid newSmartMapId = lineObliqueRectStrategy.CurrentSmartMap?.Id ?? Guid.Empty;
                if (newSmartMapId != Guid.Empty)
                {
                    lock (throttleLock)
                    {
                        currentSmartMapId = newSmartMapId;
                        if (lineObliqueRectStrategy.IsReadyForReconstruction)
                        {
                            Cursor = Cursors.Hand;
                        }
                    }
                }
                else
                {
                    currentSmartMapId = Guid.Empty;
                    Clear();
                }
            }
        }

        /// <summary>
        /// On a new displayed image, a suitable image rebuilds the line only when a smart map is
        /// current, and still asks for a position update. An unsuitable image drops back to drawing
        /// mode and clears.
        /// </summary>
        private void ImageViewer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ImageViewer.DisplayImage))
            {
                if (CheckLayerMapForVisibleMaps() || CheckForAllowedImageDataTypes())
                {
                    lock (throttleLock)
                    {
                        if (currentSmartMapId != Guid.Empty)
                        {
                            InitialiseSectionLine();
                            lineObliqueRectStrategy.IsReadyForReconstruction = true;
                            Cursor = Cursors.Hand;
                        }
                    }
                    viewState.TriggerUpdateRequired(EventName.UpdatePositions);
                }
                else
                {
                    lineObliqueRectStrategy.IsReadyForReconstruction = false;
                    Clear();
                }
            }
        }

        /// <summary>
        /// The setter copies the flag onto the selected region's IsForEditing. It returns early
        /// when the value is unchanged, so setting the same value does not touch the region.
        /// </summary>
        public bool EditingIsAllowed
        {
            get => editingIsAllowed;

            set
            {
                if (editingIsAllowed == value)
                {
                    return;
                }
                editingIsAllowed = value;
                if (SelectedRegion is LineObliqueRectangleRegion lineObliqueRectRegion)
                    lineObliqueRectRegion.IsForEditing = editingIsAllowed;
            }
        }

        public ITwoStageSmartLineReconstructionStrategy CurrentStrategy
        {
            get=> lineObliqueRectStrategy;
        }

        /// <summary>
        /// UpdateCancelDragAll cancels on every instance. UpdateClear and UpdateCancelDrag act only
        /// where editing is not allowed. Clear and CancelDragging raise those events only where
        /// editing is allowed, so the instance that raised one returns here instead of handling its
        /// own event again.
        /// </summary>
        private void LineObliqueRectViewState_ObliqueRectViewStateUpdateRequired(object sender, LineObliqueRectUpdateRequiredEventArgs e)
        {
            if (e.EventName == EventName.UpdateCancelDragAll)
            {
                CancelDragging();
            }

            if (EditingIsAllowed) return;

            switch (e.EventName)
            {
                case EventName.UpdateClear:
                    Clear();
                    break;

                case EventName.UpdateCancelDrag:
                    CancelDragging();
                    break;
            }
        }

        protected override void OnUnloaded()
        {
            viewState.PropertyChanged -= LineObliqueRectViewState_PropertyChanged;
            viewState.ObliqueRectViewStateUpdateRequired -= LineObliqueRectViewState_ObliqueRectViewStateUpdateRequired;
            lineObliqueRectStrategy.PropertyChanged -= LineObliqueRectStrategy_PropertyChanged;
            ImageViewer.PropertyChanged -= ImageViewer_PropertyChanged;
        }

        /// <summary>
        /// View state to geometry. Thickness changes redraw in any mode, angle and length changes
        /// apply only when editing is allowed, and start or end changes are mirrored only when it
        /// is not. Each is debounced and runs on the current synchronisation context.
        /// </summary>
        private void LineObliqueRectViewState_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (SelectedRegion == null && EditingIsAllowed)
                return;

            if (e.PropertyName == nameof(viewState.NormalisedRegionThickness))
            {
                // Skipped while Dragging, because the mouse path or InitialiseSectionLine is
                // already setting the geometry; a NaN value from the view state is ignored.
                if (Dragging || MathHelper.IsNaN(viewState.NormalisedRegionThickness))
                    return;
                ActionExtension.Debounce(() => CalculateSelectionLine(start, end), ref throttleControlRedraw, throttleLock, 100, null, null, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else if (EditingIsAllowed)
            {
                if (e.PropertyName == nameof(viewState.RegionAngle_degrees))
                {
                    if (Dragging || centreLine == null || MathHelper.IsNaN(viewState.RegionAngle_degrees))
                        return;

                    ActionExtension.Debounce(() =>
                    {
                        // Rotates the current centre line to the new angle and crops it to the
                        // image if an end falls outside. Writing the cropped length back can raise
                        // a length change, which the equality check in the length branch then
                        // discards.
                        var rotatedCentreLine = centreLine.GenerateRotatedLine(viewState.RegionAngle_degrees * Math.PI / 180);
                        if (rotatedCentreLine == null)
                            return;

                        var boundingBox = CalculateImageBoundingBox();
                        if (!(boundingBox.Contains(rotatedCentreLine.Start) && boundingBox.Contains(rotatedCentreLine.End)))
                            rotatedCentreLine = rotatedCentreLine.GenerateCroppedLine(boundingBox);
                        
                        if (rotatedCentreLine == null)
                            return;

                        start = rotatedCentreLine.Start;
                        end = rotatedCentreLine.End;

                        CalculateSelectionLine(start, end);
                        viewState.NormalisedRegionLength = rotatedCentreLine.Vector.Length;
                    }, ref throttleControlRedraw, throttleLock, 100, null, null, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else if (e.PropertyName == nameof(viewState.NormalisedRegionLength))
                {
                    // The equality test stops the write-back at the end of this branch, and the
                    // one in the angle branch, from starting another extension.
                    if (Dragging || centreLine == null || MathHelper.IsNaN(viewState.NormalisedRegionLength) 
                                                       || centreLine.Vector.Length == viewState.NormalisedRegionLength)
                        return;

                    ActionExtension.Debounce(() =>
                    {
                        // Stretches the line to the requested length and crops it to the image
                        // box, so the length written back may be shorter than requested.
                        var extendedLine = centreLine.GenerateExtendedLine(viewState.NormalisedRegionLength);
                        if (!CalculateImageBoundingBox().Contains(extendedLine.Start) ||
                            !CalculateImageBoundingBox().Contains(extendedLine.End))
                            extendedLine = extendedLine.GenerateCroppedLine(CalculateImageBoundingBox());

                        start = extendedLine.Start;
                        end = extendedLine.End;

                        CalculateSelectionLine(start, end);
                        viewState.NormalisedRegionLength = extendedLine.Vector.Length;
                    }, ref throttleControlRedraw, throttleLock, 100, null, null, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            else if (e.PropertyName == nameof(viewState.NormalisedStart) || e.PropertyName == nameof(viewState.NormalisedEnd))
            {
                // Mirrors endpoints set elsewhere and creates an empty region first if none
                // exists. It uses the shorter delay argument of 10 instead of 100.
                ActionExtension.Debounce(() =>
                {
                    if (SelectedRegion == null)
                        CreateDefault();

                    var normalisedStart = viewState.NormalisedStart;
                    var normalisedEnd = viewState.NormalisedEnd;
                    // The line is cropped only when an endpoint falls outside the image box.
                    var line = new LineObliqueRectHelper(normalisedStart, normalisedEnd);

                    var boundingBox = CalculateImageBoundingBox();
                    if (!boundingBox.Contains(normalisedStart) || !boundingBox.Contains(normalisedEnd))
                        line = line.GenerateCroppedLine(boundingBox);

                    start = line.Start;
                    end = line.End;

                    CalculateSelectionLine(start, end);
                }, ref throttleControlRedraw, throttleLock, 10, null, null, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        protected override BitmapImage CreateCursorModeOverlay()
        {
            return new BitmapImage(Global.MakePackUri("Images/LineCursorOverlay.png"));
        }

        /// <summary>
        /// Does nothing unless a drag started in MouseDown with editing allowed. In editing mode
        /// only the part chosen at mouse down moves; in drawing mode the end follows the mouse.
        /// </summary>
        public override void MouseMove(MouseEventArgs e)
        {
            if (EditorVisual == null || !Dragging || !EditingIsAllowed)
            {
                return;
            }

            if (lineObliqueRectStrategy.IsReadyForReconstruction)
            {
                if (isOnRegionEdge)
                {
                    var mousePosition = e.GetPosition(EditorVisual);
                    mousePosition = GetTransformedPosition(mousePosition);

                    // Recomputes the rectangle from the unchanged endpoints, then sets the
                    // thickness from the mouse's distance to the centre line; the new thickness
                    // reaches the corners through the debounced thickness handler.
                    CalculateSelectionLine(start, end);
                    UpdateSettingsThickness(mousePosition);
                }
                else if (isOnEndOfCentreLine || isOnStartOfCentreLine)
                {
                    var mousePosition = e.GetPosition(EditorVisual);
                    mousePosition = GetTransformedPosition(mousePosition);

                    UpdateRegionWidth(mousePosition);
                }
                else if (isOnCentreLine)
                {
                    var mousePosition = e.GetPosition(EditorVisual);
                    mousePosition = GetTransformedPosition(mousePosition);

                    UpdateRegionPosition(mousePosition);
                }
            }
            else
            {
                end = e.GetPosition(EditorVisual);
                end = GetTransformedPosition(end);
                CalculateSelectionLine(start, end);
                UpdateSettingsAngleAndLength();
            }
            e.Handled = true;
        }

        /// <summary>
        /// In editing mode it works out grab tolerances and hit-tests; in drawing mode it starts a
        /// zero-length line at the cursor. Either way it captures the mouse and sets Dragging so
        /// MouseMove and MouseUp act.
        /// </summary>
        public override void MouseDown(MouseButtonEventArgs e)
        {
            if (EditorVisual == null || !SelectionStrategy.IsSelectionEnabled || !EditingIsAllowed)
            {
                return;
            }

            if (lineObliqueRectStrategy.IsReadyForReconstruction)
            {
                // Both tolerances are 15% of the matching size, capped at this limit, and the
                // centre uses the smaller one. For example, thickness 0.1 and length 0.5 give
                // 0.015 and 0.075, so the centre uses 0.015 unless the cap is lower.
                var maxToleranceLimit = LineObliqueRectHelper.DragBoxSize * dragPointTolerenceFactor;

                var edgeDragTolerance = viewState.NormalisedRegionThickness * 0.15; // 15% of the region thickness
                var widthDragTolerance = viewState.NormalisedRegionLength * 0.15;

                edgeDragTolerance = edgeDragTolerance > maxToleranceLimit ? maxToleranceLimit : edgeDragTolerance;
                widthDragTolerance = widthDragTolerance > maxToleranceLimit ? maxToleranceLimit : widthDragTolerance;

                var centreDragTolerance = Math.Min(edgeDragTolerance, widthDragTolerance);

                var mousePosition = e.GetPosition(EditorVisual);
                mousePosition = GetTransformedPosition(mousePosition);

                isOnRegionEdge = false;

                isOnStartOfCentreLine = false;
                isOnEndOfCentreLine = false;
                isOnCentreLine = false;

                // True when the first edge's angle lies strictly between 45° and 135°. It swaps
                // the resize cursors so they point across the edge being dragged.
                var drawVertical = firstLine.Angle_radians > (Math.PI / 4) && firstLine.Angle_radians < (Math.PI * 3 / 4);

                // Order matters: the centre is tested first, then the start, then the end, then
                // either edge. A point near several of them takes the first match, and a miss sets
                // no flag, so the drag that follows moves nothing.
                if (centreLine.IsPointOnCentreOfLine(mousePosition, centreDragTolerance))
                {
                    isOnCentreLine = true;
                    dragStart = mousePosition;
                    Cursor = Cursors.SizeAll;
                }
                else if (centreLine.IsPointAtStartOfLine(mousePosition, widthDragTolerance))
                {
                    isOnStartOfCentreLine = true;
                    Cursor = drawVertical ? Cursors.SizeNS : Cursors.SizeWE;
                }
                else if (centreLine.IsPointAtEndOfLine(mousePosition, widthDragTolerance))
                {
                    isOnEndOfCentreLine = true;
                    Cursor = drawVertical ? Cursors.SizeNS : Cursors.SizeWE;
                }
                else if (secondLine.IsPointOnLine(mousePosition, edgeDragTolerance) || firstLine.IsPointOnLine(mousePosition, edgeDragTolerance))
                {
                    Cursor = drawVertical ? Cursors.SizeWE : Cursors.SizeNS;
                    isOnRegionEdge = true;
                }
            }
            else
            {
                // The transformed press point is both ends, so the centre line has zero length.
                // UpdateSettingsAngleAndLength then writes nothing until the mouse moves.
                start = e.GetPosition(EditorVisual);
                start = GetTransformedPosition(start);
                end = start;
                
                CreateDefault();
                CalculateSelectionLine(start, end);
                UpdateSettingsAngleAndLength();
            }

            ImageViewer.CaptureMouse();
            Dragging = true;
            e.Handled = true;
        }

        /// <summary>
        /// Applies the final position of an edit and restores the hand cursor. In drawing mode it
        /// keeps a line longer than the tolerance and drops a click.
        /// </summary>
        public override void MouseUp(MouseButtonEventArgs e)
        {
            if (EditorVisual == null || !Dragging || !EditingIsAllowed)
            {
                return;
            }

            if (lineObliqueRectStrategy.IsReadyForReconstruction)
            {
                if (isOnRegionEdge)
                {
                    var mousePosition = e.GetPosition(EditorVisual);
                    mousePosition = GetTransformedPosition(mousePosition);
                    UpdateSettingsThickness(mousePosition);
                }
                else if (isOnStartOfCentreLine || isOnEndOfCentreLine)
                {
                    var mousePosition = e.GetPosition(EditorVisual);
                    mousePosition = GetTransformedPosition(mousePosition);

                    UpdateRegionWidth(mousePosition);
                }
                else if (isOnCentreLine)
                {
                    var mousePosition = e.GetPosition(EditorVisual);
                    mousePosition = GetTransformedPosition(mousePosition);

                    UpdateRegionPosition(mousePosition);
                }

                Cursor = Cursors.Hand;
            }
            else
            {
                end = e.GetPosition(EditorVisual);
                end = GetTransformedPosition(end);

                if ((end - start).Length > EqualityCheckingTolerance)
                {
                    CalculateSelectionLine(start, end);
                    UpdateSettingsAngleAndLength();
                    var boundingBox = CalculateImageBoundingBox();
                    // A line whose region lies wholly outside the image is replaced by an empty
                    // default region and drawing mode stays on; otherwise editing mode starts.
                    if (!SelectedRegion.BoundingBox.IntersectsWith(boundingBox))
                    {
                        CreateDefault();
                    }
                    else
                    {
                        lineObliqueRectStrategy.IsReadyForReconstruction = true;
                        Cursor = Cursors.Hand;
                    }
                }
                else
                {
                    CancelDragging();
                }
            }

            Dragging = false;
            ImageViewer.ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// Delete removes the selection. Every key is marked handled, including ones this tool does
        /// not act on.
        /// </summary>
        public override void KeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                CancelDragging();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Differs from Clear only in the cursor it leaves and in releasing mouse capture. Both
        /// return to drawing mode and drop the region.
        /// </summary>
        protected override void CancelDragging()
        {
            ResetRegionAndEditFlags();
            Cursor = SelectionCursor;
            ImageViewer.ReleaseMouseCapture();

            if (EditingIsAllowed)
            {
                viewState.TriggerUpdateRequired(EventName.UpdateCancelDrag);
            }
        }

        public override void Clear()
        {
            ResetRegionAndEditFlags();
            Cursor = Cursors.No;
            if (EditingIsAllowed)
            {
                viewState.TriggerUpdateRequired(EventName.UpdateClear);
            }
        }

        /// <summary>
        /// Flags are reset under the lock so pending debounced work does not see half-reset state;
        /// the region is then cleared on the dispatcher thread, outside the lock.
        /// </summary>
        private void ResetRegionAndEditFlags()
        {
            lock (throttleLock)
            {
                lineObliqueRectStrategy.IsReadyForReconstruction = false;
                isOnRegionEdge = false;

                isOnStartOfCentreLine = false;
                isOnEndOfCentreLine = false;
                isOnCentreLine = false;
            }

            ClearSelectedRegion();
        }

        private void ClearSelectedRegion()
        {
            this.InvokeOnDispatcherThread(() =>
            {
                SelectedRegion = null;
            });
        }

        private double FullScaleDeflectionmm()
        {
            // Falls back to 1.0 when there is no image or data, or the acquisition area is not a
            // ScannedAreaOfInterest.
            return (this.ImageViewer?.DisplayImage?.ImageData?.AcquisitionArea as ScannedAreaOfInterest)?.FullScaleDeflectionmm ?? 1.0;
        }

        private void CreateDefault()
        {
            // A region with every point at the default, which CalculateSelectionLine can fill in,
            // since that method only updates an existing LineObliqueRectangleRegion.
            SelectedRegion = new LineObliqueRectangleRegion(default(Point), default(Point), default(Point), default(Point), default(Point), default(Point));
        }

        /// <summary>
        /// Moves one end to the mouse while the other stays fixed. The field is updated after the
        /// redraw, which already uses the new point.
        /// </summary>
        private void UpdateRegionWidth(Point point)
        {
            if (isOnStartOfCentreLine)
            {
                CalculateSelectionLine(point, end);
                UpdateSettingsAngleAndLength();
                start = point;
            }
            else if (isOnEndOfCentreLine)
            {
                CalculateSelectionLine(start, point);
                UpdateSettingsAngleAndLength();
                end = point;
            }
        }

        /// <summary>
        /// The parameter hides the end field, so this.end names the stored endpoint. Each axis is
        /// accepted only if both moved endpoints stay strictly inside the image box. For example,
        /// with the box spanning 0 to 1 in X and endpoints at 0.9 and 0.95, a +0.1 move puts one
        /// end at 1.05 and is refused, while a valid Y move still applies.
        /// </summary>
        private void UpdateRegionPosition(Point end)
        {
            var xMoveVector = end.X - dragStart.X;
            var yMoveVector = end.Y - dragStart.Y;

            var tempStart = new Point(start.X + xMoveVector, start.Y + yMoveVector);
            var tempEnd = new Point(this.end.X + xMoveVector, this.end.Y + yMoveVector);

            var boundingBox = CalculateImageBoundingBox();
            bool didUpdate = false;
            if (tempStart.X > boundingBox.TopLeft.X && tempStart.X < boundingBox.TopRight.X &&
                tempEnd.X > boundingBox.TopLeft.X && tempEnd.X < boundingBox.TopRight.X)
            {
                start.X = tempStart.X;
                this.end.X = tempEnd.X;
                // dragStart moves only with an accepted axis, so a refused axis keeps its old
                // anchor and the line stays put on that axis until the mouse comes back.
                dragStart.X += xMoveVector;
                didUpdate = true;
            }

            if (tempStart.Y > boundingBox.TopLeft.Y && tempStart.Y < boundingBox.BottomLeft.Y &&
                tempEnd.Y > boundingBox.TopLeft.Y && tempEnd.Y < boundingBox.BottomLeft.Y)
            {
                start.Y = tempStart.Y;
                this.end.Y = tempEnd.Y;
                dragStart.Y += yMoveVector;
                didUpdate = true;
            }

            if (didUpdate)
            {
                CalculateSelectionLine(start, this.end);
                UpdateSettingsAngleAndLength();
            }
        }

        /// <summary>
        /// Fits the view-state limits to the current image and ensures a usable centre line before
        /// building the region. Dragging is held true throughout so the thickness and angle
        /// handlers ignore the resets it causes.
        /// </summary>
        private void InitialiseSectionLine()
        {
            lock (throttleLock)
            {
                Dragging = true;
                var viewStateSynch = viewState;
                var imageData = ImageViewer?.DisplayImage?.ImageData;
                // With no view state or image, or a zero dimension, it stops after clearing
                // Dragging. The region is left unchanged and IsEditingEnabled is not set.
                if (viewStateSynch == null || imageData == null ||
                    imageData.ImageHeight == 0 || imageData.ImageWidth == 0)
                {
                    Dragging = false;
                    return;
                }

                // Real size is pixel count times pixel size. For example, 1000 by 500 pixels at
                // 0.01 give 10 by 5, so the maximum thickness is 10, the maximum length is √125 ≈
                // 11.18, and the tolerance factor is 5.
                var realHeight = imageData.ImageHeight * imageData.PixelSize;
                var realWidth = imageData.ImageWidth * imageData.PixelSize;
                
                viewStateSynch.MinimumNormalisedThickness = imageData.PixelSize;
                viewStateSynch.MaximumNormalisedThickness = Math.Max(realHeight, realWidth);
                viewStateSynch.MaximumNormalisedLength = Math.Sqrt((realHeight * realHeight) + (realWidth * realWidth));
                dragPointTolerenceFactor = 1.0;
                if (realHeight > 2 || realWidth > 2)
                {
                    dragPointTolerenceFactor = viewStateSynch.MaximumNormalisedThickness / 2.0;
                }

                var boundingBox = CalculateImageBoundingBox();
                var existingLine = new LineObliqueRectHelper(viewStateSynch.NormalisedStart, viewStateSynch.NormalisedEnd);
                // A line is made when the stored start equals the end, or when both lie outside
                // the image. With one end inside, the line is cropped and the thickness kept; with
                // both inside, it is kept as is.
                if (viewStateSynch.NormalisedStart == viewStateSynch.NormalisedEnd || (!boundingBox.Contains(viewStateSynch.NormalisedStart) && !boundingBox.Contains(viewStateSynch.NormalisedEnd)))
                {
                    // Create a default line at 45 degrees through the middle, half the image height long
                    // and a tenth of the image height thick.
                    var defaultThickness = 45.0;
                    var defaultThicknessRadians = defaultThickness * (Math.PI / 180);
                    // For 600 pixels high by 800 wide this is 0.75, so the start sits half the
                    // length back along 45° from (0.5, 0.375).
                    var proportionalHeight = (double)imageData.ImageHeight / (double)imageData.ImageWidth;
                    var heightAdjusted = realHeight > 0 ? realHeight : 1.0;
                    var diag = heightAdjusted * 0.1;
                    var length = heightAdjusted * 0.5;
                    var startLengthX = 0.5 - (length / 2.0) * Math.Cos(defaultThicknessRadians);
                    var startLengthY = 0.5 * proportionalHeight - (length / 2.0) * Math.Sin(defaultThicknessRadians);
                    viewStateSynch.Reset(new Point(startLengthX,
                        startLengthY), length, defaultThickness,
                        diag);
                }
                else if (boundingBox.Contains(viewStateSynch.NormalisedStart) || boundingBox.Contains(viewStateSynch.NormalisedEnd))
                {
                    if (!boundingBox.Contains(viewStateSynch.NormalisedStart) || !boundingBox.Contains(viewStateSynch.NormalisedEnd))
                    {
                        existingLine = existingLine.GenerateCroppedLine(boundingBox);
                        viewStateSynch.Reset(new Point(existingLine.Start.X, existingLine.Start.Y),
                            existingLine.Vector.Length, existingLine.Angle_radians * 180 / Math.PI, viewStateSynch.NormalisedRegionThickness);
                    }
                }

                (Point TopLeft, Point TopRight, Point BottomLeft, Point BottomRight) tl_bl_tr_br = CalculateRectangle(viewStateSynch.NormalisedStart, viewStateSynch.NormalisedEnd);
                // CalculateRectangle has just rebuilt centreLine as a side effect, so it must run
                // before these reads.
                start = centreLine.Start;
                end = centreLine.End;
                var dataSelectedRegion = new LineObliqueRectangleRegion(start, end, tl_bl_tr_br.TopLeft, tl_bl_tr_br.TopRight, tl_bl_tr_br.BottomLeft, tl_bl_tr_br.BottomRight);
                dataSelectedRegion.IsForEditing = this.EditingIsAllowed;
                dataSelectedRegion.Thickness = viewStateSynch.NormalisedRegionThickness;
                SelectedRegion = dataSelectedRegion;
                Dragging = false;
                viewState.IsEditingEnabled = true;
            }
        }
        
        /// <summary>
        /// Only a LineObliqueRectangleRegion is updated; with no region, nothing is recalculated
        /// and nothing is written back. It copies the endpoints, sets the corners and thickness,
        /// then pushes the endpoints back to the view state.
        /// </summary>
        protected void CalculateSelectionLine(Point start, Point end)
        {
            if (!(SelectedRegion is LineObliqueRectangleRegion lineObliqueRectRegion))
                return;

            lineObliqueRectRegion.IsForEditing = this.EditingIsAllowed;
            lineObliqueRectRegion.LineStart = new Point(start.X, start.Y);
            lineObliqueRectRegion.LineEnd = new Point(end.X, end.Y);

            (Point TopLeft, Point TopRight, Point BottomLeft, Point BottomRight) tl_bl_tr_br = CalculateRectangle(start, end);
            lineObliqueRectRegion.TopLeft = tl_bl_tr_br.TopLeft;
            lineObliqueRectRegion.TopRight = tl_bl_tr_br.TopRight;
            lineObliqueRectRegion.BottomLeft = tl_bl_tr_br.BottomLeft;
            lineObliqueRectRegion.BottomRight = tl_bl_tr_br.BottomRight;
            var viewStateSynch = viewState;
            lineObliqueRectRegion.Thickness = viewStateSynch.NormalisedRegionThickness;
            
            UpdateSettingPositions();
        }

        /// <summary>
        /// Constructs the corners of a rectangle around the given centre line, using the region thickness.
        /// </summary>
        /// <param name="start">start of a center line</param>
        /// <param name="end">end of a center line</param>
        private (Point TopLeft, Point TopRight, Point BottomLeft, Point BottomRight) CalculateRectangle(Point start, Point end)
        {
            // The corners are the ends of the two edges offset by minus and plus half the
            // thickness. The first edge gives TopLeft and TopRight, and the second gives
            // BottomLeft and BottomRight. It also replaces the three helper fields.
            double halfWidth = viewState.NormalisedRegionThickness / 2.0;
            centreLine = new LineObliqueRectHelper(start, end);
            firstLine = centreLine.GenerateOffsetLine(-halfWidth);
            secondLine = centreLine.GenerateOffsetLine(halfWidth);

            return (firstLine.Start, firstLine.End, secondLine.Start, secondLine.End);
        }
        
        private void UpdateSettingsThickness(Point end)
        {
            var viewStateSynch = viewState;
            if (viewStateSynch == null) return;

            // The mouse's distance from the centre line is half the thickness. For example, 0.03
            // away gives 0.06, and values outside (0, 1] are dropped.
            var newThickness = 2 * centreLine.DistanceFromTheLine(end);
            if (newThickness > 0 && newThickness <= 1)
                viewStateSynch.NormalisedRegionThickness = newThickness;
        }
                
        /// <summary>
        /// Writes the angle in degrees and the length, but only for a centre line longer than the
        /// tolerance, so a zero-length line leaves the last values in place.
        /// </summary>
        private void UpdateSettingsAngleAndLength()
        {
            if (centreLine == null)
                return;
            
            if (centreLine.Vector.Length > EqualityCheckingTolerance)
            {
                var viewStateSynch = viewState;
                viewStateSynch.RegionAngle_degrees = centreLine.Angle_radians * 180 / Math.PI;
                viewStateSynch.NormalisedRegionLength = centreLine.Vector.Length;
            }
        }

        /// <summary>
        /// Pushes the endpoints to the view state under the same length check. When editing is
        /// allowed, the start and end changes this raises are not handled by this class's
        /// view-state handler.
        /// </summary>
        private void UpdateSettingPositions()
        {
            if (centreLine == null)
                return;

            if (centreLine.Vector.Length > EqualityCheckingTolerance)
            {
                var viewStateSynch = viewState;
                viewStateSynch.NormalisedStart = centreLine.Start;
                viewStateSynch.NormalisedEnd = centreLine.End;
            }
        }
    }
    
    /// <summary>
    /// Carries the EventName of an update the view state raises; the handler here reads
    /// UpdateClear, UpdateCancelDrag and UpdateCancelDragAll.
    /// </summary>
    public class LineObliqueRectUpdateRequiredEventArgs : EventArgs
    {
        public LineObliqueRectUpdateRequiredEventArgs(EventName eventName)
        {
            this.EventName = eventName;
        }

        public EventName EventName { get; set; }
    }
}
