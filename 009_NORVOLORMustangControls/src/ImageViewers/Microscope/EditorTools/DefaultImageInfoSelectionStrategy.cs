/*
 * Image-info selection strategy that delegates selection handling, enabled state, its change event
 * and the cursor to an internal MicroscopeImageViewerSelectionStrategy while keeping a current
 * position of its own. The position starts at (0.5, 0.5) and is overwritten both by
 * SetPixelPosition and by selection changes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    internal class DefaultImageInfoSelectionStrategy : IImageInfoSelectionStrategy
    {
        private readonly ISelectionStrategy selectionStrategy;
        /// <summary>
        /// Last writer wins: SetPixelPosition and OnSelectedRegionChanged both replace it, the
        /// latter with null when the selection is not a point.
        /// </summary>
        private Point? beamPosition;

        public DefaultImageInfoSelectionStrategy()
        {
            this.selectionStrategy = new MicroscopeImageViewerSelectionStrategy();
            this.beamPosition = new Point(0.5, 0.5);
        }

        /// <summary>
        /// Stores the given point as is, without conversion or bounds checking.
        /// </summary>
        public void SetPixelPosition(Point pixelPosition)
        {
            this.beamPosition = pixelPosition;
        }

        public void OnDragStarted()
        {

        }

        public bool IsSelectionEnabled
        {
            get { return selectionStrategy.IsSelectionEnabled; }
        }

        /// <summary>
        /// Subscriptions go straight through to the inner strategy's event.
        /// </summary>
        public event EventHandler IsSelectionEnabledChanged
        {
            add { selectionStrategy.IsSelectionEnabledChanged += value; }
            remove { selectionStrategy.IsSelectionEnabledChanged -= value; }
        }

        public void SetSelectionTool(SelectionEditorTool tool)
        {
            selectionStrategy.SetSelectionTool(tool);
        }

        public void SubscribeToViewerEvents(MicroscopeImageViewerBase viewer)
        {
            selectionStrategy.SubscribeToViewerEvents(viewer);
        }

        public void UnsubscribeFromViewerEvents(MicroscopeImageViewerBase viewer)
        {
            selectionStrategy.UnsubscribeFromViewerEvents(viewer);
        }

        public void OnSelectedRegionChanged(RegionBase oldValue, RegionBase newValue)
        {
            // A PointRegion supplies its beam position; any other region, or null, clears the
            // stored value and replaces any earlier SetPixelPosition call.
            PointRegion point = newValue as PointRegion;
            if (point != null)
            {
                beamPosition = point.BeamPosition;
            }
            else
            {
                beamPosition = null;
            }
        }

        public void OnSelectionComplete()
        {

        }

        public Cursor GetCursor(BitmapImage modeOverlayBitmap)
        {
            return selectionStrategy.GetCursor(modeOverlayBitmap);
        }
    }
}
