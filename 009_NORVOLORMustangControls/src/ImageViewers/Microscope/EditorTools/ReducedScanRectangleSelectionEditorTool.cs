/*
 * Keeps a rectangle selection on the microscope image viewer matched to the raster scan region of
 * an IContinuousScanSettings object, and writes the user's edits back to that region. While the
 * tool is loaded, it subscribes to RasterScanOn and RasterScanRegion changes on the settings and
 * to DisplayImage changes on the viewer. Each change runs UpdateContinuousScanSelectionArea on the
 * dispatcher thread, which clears, creates or refreshes SelectedRegion. The move and resize
 * overrides build each candidate rectangle from OriginalAreaStart plus the mouse delta and keep it
 * only if IsValidRasterScanRegion accepts it. MouseUp copies the final selection into
 * RasterScanRegion.
 */
using System;
using System.Windows;
using System.Windows.Input;
using NORVOLOR.Mustang.Data.Regions;
using NORVOLOR.Mustang.ExperimentSequencing.Experiments.Imaging;
using NORVOLOR.Mustang.ReactiveExtensions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    /// <summary>
    /// This editor tool is specifically designed for the microscope viewer. It only bind to display region defined in
    /// IContinuousScanSettings. The selected area is effectively forced to move and resize according to the display
    /// rules that the microscope has.
    /// </summary>
    public class ReducedScanRectangleSelectionEditorTool : MoveResizeRectangleSelectEditorToolBase, IDisposable
    {
        /// <summary>
        /// Disposed before each resubscription, so only the subscription to the current settings
        /// object stays active.
        /// </summary>
        private IDisposable continuousScanRectangleChangedSubscription;
        private IDisposable displayRectangleChangedSubscription;
        private IContinuousScanSettings continuousScanSettings;
        private bool disposed = false;

        /// <summary>
        /// The microscope selection strategy is handed to the base class.
        /// </summary>
        public ReducedScanRectangleSelectionEditorTool() : base(new MicroscopeImageViewerSelectionStrategy())
        {
        }

        public IContinuousScanSettings ScanSettings
        {
            get => continuousScanSettings;
            // Only a different instance triggers work. Before the tool is loaded, the subscription
            // waits until OnLoaded calls SubscribeToContinuousScanAreaEvent.
            set
            {
                if (continuousScanSettings != value)
                {
                    continuousScanSettings = value;
                    SubscribeToContinuousScanAreaEvent();
                }
            }
        }

        private void SubscribeToContinuousScanAreaEvent()
        {
            // Nothing subscribes before load; OnLoaded repeats this call, so the subscription is
            // made there.
            if (!IsLoaded)
            {
                return;
            }

            continuousScanRectangleChangedSubscription?.Dispose();
            // Only the RasterScanOn and RasterScanRegion properties trigger an update; other
            // property changes are filtered out.
            continuousScanRectangleChangedSubscription = WeakObservable.FromWeakPropertyChanged(ScanSettings)
                .WherePropertiesAre("RasterScanOn","RasterScanRegion")
                .Subscribe(ea =>
                {
                    UpdateContinuousScanSelectionArea();
                });
            // Syncs at once, so the selection matches the current settings without waiting for the
            // next change.
            UpdateContinuousScanSelectionArea();
        }

        private void SubscribeToDisplayImageChanged()
        {
            if (!IsLoaded)
            {
                return;
            }

            displayRectangleChangedSubscription?.Dispose();
            // With no viewer, the old subscription is still disposed but no new one is made.
            if (ImageViewer != null)
            {
                displayRectangleChangedSubscription = WeakObservable.FromWeakPropertyChanged(ImageViewer)
                    .WherePropertyIs("DisplayImage")
                    .Subscribe(e =>
                    {
                        UpdateContinuousScanSelectionArea();
                    });
                UpdateContinuousScanSelectionArea();
            }
        }

        private void UpdateContinuousScanSelectionArea()
        {
            // Wrapped in an action so it always runs on the dispatcher thread, even when a change
            // notification comes from another thread.
            var action = new Action(() =>
            {
                if (continuousScanSettings == null)
                {
                    return;
                }

                if (ImageViewer == null)
                {
                    return;
                }

                if (!continuousScanSettings.RasterScanOn)
                {
                    // Turning the raster scan off removes the selection entirely.
                    SelectedRegion = null;
                }
                else
                {
                    // With no selection yet, one is created from the scan region's bounding box.
                    // If that region is null, nothing is created and EditMode is left unchanged.
                    if (SelectedRegion == null)
                    {
                        if (continuousScanSettings.RasterScanRegion == null)
                        {
                            return;
                        }

                        var area = continuousScanSettings.RasterScanRegion.BoundingBox;
                        SelectedRegion = new ReducedScanRectangleRegion(area.TopLeft, area.Size);
                    }
                    else
                    {
                        // An existing selection is snapped back to the scan region's bounding box.
                        CalculateSelectionRectangle();
                    }

                    EditMode = EditingMode.Drawn;
                }
            });

            // Runs inline on the dispatcher thread; otherwise Invoke blocks the caller until the
            // update finishes.
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }

        protected override void CalculateSelectionRectangle()
        {
            // Only ReducedScanRectangleRegion selections are updated; any other region type is
            // left as it is.
            var rectangleRegion = SelectedRegion as ReducedScanRectangleRegion;
            if (rectangleRegion == null)
            {
                return;
            }

            if (continuousScanSettings.RasterScanRegion != null)
            {
                rectangleRegion.Rectangle = continuousScanSettings.RasterScanRegion.BoundingBox;
            }
        }

        protected override EdgePart EdgeSelected(Point current)
        {
            // With no scan region, nothing counts as an edge hit and the cursor is set to
            // SelectedCursor.
            if (continuousScanSettings.RasterScanRegion == null)
            {
                SelectedPart = EdgePart.None;
                Cursor = SelectedCursor;
                return SelectedPart;
            }
            
            var scaledArea = continuousScanSettings.RasterScanRegion.BoundingBox;

            // Maps a 10-by-10 window-pixel box into image coordinates to get the edge hit
            // tolerance. For example, a transform that scales by 2 gives a tolerance of 5 by 5
            // image units.
            var vectorOfFifteenPixelsFromWindow = Transform.Inverse.TransformBounds(new Rect(new Point(0, 0), new Size(10, 10)));
            return EdgeSelected(current, scaledArea, vectorOfFifteenPixelsFromWindow);
        }

        protected override bool IsInSelectedArea(Point current)
        {
            // Hit-tests against the scan region's bounding box rather than SelectedRegion.
            return continuousScanSettings.RasterScanRegion.BoundingBox.Contains(current);
        }

        protected override void RecordStartPosition(Point currentMousePos)
        {
            base.RecordStartPosition(currentMousePos);
            // Captures the drag start from the scan region. Moves and resizes are then computed
            // from this fixed start and not added up step by step.
            var area = continuousScanSettings.RasterScanRegion.BoundingBox;
            OriginalAreaStart = new Rect(area.TopLeft, area.Size);
        }

        protected override void DeltaMove(ref Point mouseDelta, Point originalTopLeft)
        {
            if (SelectedRegion == null) return;
            // When continuous scanning is disabled, dragging does not move the selection.
            if (continuousScanSettings.ContinuousScanEnabled)
            {
                // Example: with a start top-left of (100,50) and a delta of (10,-5), the new
                // top-left is (110,45). The size comes from the current selection.
                var newTopLeft = OriginalAreaStart.TopLeft;
                newTopLeft.Offset(mouseDelta.X, mouseDelta.Y);
                var size = SelectedRegion.BoundingBox.Size;
                var scaledRegion = new ReducedScanRectangleRegion(newTopLeft, size);
                
                // An invalid position is dropped, so the selection stays at its last valid place.
                if (continuousScanSettings.IsValidRasterScanRegion(scaledRegion))
                {
                    SelectedRegion = scaledRegion;
                }
            }
        }

        protected override void DeltaSize(ref Point mouseDelta, EdgePart selectedEdge)
        {
            if (SelectedRegion == null) return;
            // Dispatches on SelectedPart. The side cases zero one axis of the delta, so dragging a
            // side changes only one dimension, while corner cases use both axes.
            switch (SelectedPart)
            {
                case EdgePart.Left:
                    mouseDelta.Y = 0;
                    ResizeTopLeft(ref mouseDelta);
                    break;

                case EdgePart.Right:
                    mouseDelta.Y = 0;
                    ResizeBottomRight(ref mouseDelta);
                    break;

                case EdgePart.Top:
                    mouseDelta.X = 0;
                    ResizeTopLeft(ref mouseDelta);
                    break;

                case EdgePart.Bottom:
                    mouseDelta.X = 0;
                    ResizeBottomRight(ref mouseDelta);
                    break;

                case EdgePart.TopLeft:
                    ResizeTopLeft(ref mouseDelta);
                    break;

                case EdgePart.BottomLeft:
                    ResizeBottomLeft(ref mouseDelta);
                    break;

                case EdgePart.TopRight:
                    ResizeTopRight(ref mouseDelta);
                    break;

                case EdgePart.BottomRight:
                    ResizeBottomRight(ref mouseDelta);
                    break;

                default:
                    break;
            }
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            // After the base handling, a valid selection is committed as a new region object. This
            // is the point where the settings change, which in turn triggers the subscription's
            // update.
            base.MouseUp(e);
            if (SelectedRegion != null)
            {
                if (continuousScanSettings.IsValidRasterScanRegion(SelectedRegion))
                {
                    var scanRectangle = SelectedRegion.BoundingBox;
                    continuousScanSettings.RasterScanRegion = new ReducedScanRectangleRegion(scanRectangle.TopLeft, scanRectangle.Size);
                }
            }
        }

        /// <summary>
        /// Keeps the bottom-right corner fixed. Example: with a start of (10,10) and size 100x80, a
        /// delta of (20,5) gives size 80x75 at (30,15). Returns false for a zero delta, a negative
        /// size, an unchanged size, or a region that fails validation.
        /// </summary>
        public bool ResizeTopLeft(ref Point delta)
        {
            if (delta.X == 0 && delta.Y == 0)
            {
                return false;
            }

            var newWidth = OriginalAreaStart.Width - delta.X;
            var newHeight = OriginalAreaStart.Height - delta.Y;

            if (newWidth < 0 || newHeight < 0)
            {
                return false;
            }

            // An unchanged size means no new region is needed.
            if (SelectedRegion.BoundingBox.Width == newWidth && SelectedRegion.BoundingBox.Height == newHeight)
            {
                return false;
            }

            var newX = OriginalAreaStart.Right - newWidth;
            var newY = OriginalAreaStart.Bottom - newHeight;
            var newRegion = new ReducedScanRectangleRegion(new Point(newX, newY), new Size(newWidth, newHeight));
            if (!continuousScanSettings.IsValidRasterScanRegion(newRegion))
            {
                return false;
            }
            SelectedRegion = newRegion;
            return true;
        }

        /// <summary>
        /// Keeps the right edge and top edge of the start rectangle fixed, so the top-right corner
        /// does not move. The returns match ResizeTopLeft.
        /// </summary>
        public bool ResizeBottomLeft(ref Point delta)
        {
            if (delta.X == 0 && delta.Y == 0)
            {
                return false;
            }

            var newWidth = OriginalAreaStart.Width - delta.X;
            var newHeight = OriginalAreaStart.Height + delta.Y;

            if (newWidth < 0 || newHeight < 0)
            {
                return false;
            }

            if (SelectedRegion.BoundingBox.Width == newWidth && SelectedRegion.BoundingBox.Height == newHeight)
            {
                return false;
            }

            var newX = OriginalAreaStart.Right - newWidth;
            var newY = OriginalAreaStart.Top;

            var newRegion = new ReducedScanRectangleRegion(new Point(newX, newY), new Size(newWidth, newHeight));
            if (!continuousScanSettings.IsValidRasterScanRegion(newRegion))
            {
                return false;
            }
            SelectedRegion = newRegion;
            return true;
        }

        /// <summary>
        /// Keeps the top-left corner fixed; the delta simply adds to the width and height.
        /// </summary>
        public bool ResizeBottomRight(ref Point delta)
        {
            if (delta.X == 0 && delta.Y == 0)
            {
                return false;
            }

            var newWidth = OriginalAreaStart.Width + delta.X;
            var newHeight = OriginalAreaStart.Height + delta.Y;

            if (newWidth < 0 || newHeight < 0)
            {
                return false;
            }

            if (SelectedRegion.BoundingBox.Width == newWidth && SelectedRegion.BoundingBox.Height == newHeight)
            {
                return false;
            }

            var newRegion = new ReducedScanRectangleRegion(OriginalAreaStart.TopLeft, new Size(newWidth, newHeight));
            if (!continuousScanSettings.IsValidRasterScanRegion(newRegion))
            {
                return false;
            }
            SelectedRegion = newRegion;
            return true;
        }

        /// <summary>
        /// Keeps the left edge and bottom edge fixed, so the bottom-left corner does not move.
        /// </summary>
        public bool ResizeTopRight(ref Point delta)
        {
            if (delta.X == 0 && delta.Y == 0)
            {
                return false;
            }

            var newWidth = OriginalAreaStart.Width + delta.X;
            var newHeight = OriginalAreaStart.Height - delta.Y;

            if (newWidth < 0 || newHeight < 0)
            {
                return false;
            }

            if (SelectedRegion.BoundingBox.Width == newWidth && SelectedRegion.BoundingBox.Height == newHeight)
            {
                return false;
            }

            var newX = OriginalAreaStart.Left;
            var newY = OriginalAreaStart.Bottom - newHeight;

            var newRegion = new ReducedScanRectangleRegion(new Point(newX, newY), new Size(newWidth, newHeight));
            if (!continuousScanSettings.IsValidRasterScanRegion(newRegion))
            {
                return false;
            }
            SelectedRegion = newRegion;
            return true;
        }

        /// <summary>
        /// Subscriptions are only made here, which is why the earlier calls return early while the
        /// tool is unloaded.
        /// </summary>
        protected override void OnLoaded()
        {
            SubscribeToContinuousScanAreaEvent();
            SubscribeToDisplayImageChanged();
        }

        protected override void OnUnloaded()
        {
            // Releases both subscriptions so no updates arrive after unload.
            continuousScanRectangleChangedSubscription?.Dispose();
            displayRectangleChangedSubscription?.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls do nothing. Unload runs only for an explicit
        /// Dispose call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Unload();
                }

                disposed = true;
            }
        }
    }
}
