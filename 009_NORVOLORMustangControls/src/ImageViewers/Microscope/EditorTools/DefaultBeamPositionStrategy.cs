/*
 * Beam-position strategy that hands all selection work (enabled state, its change event, the tool,
 * viewer events, the cursor) to an internal MicroscopeImageViewerSelectionStrategy. It only tracks
 * the beam position of the current point selection itself; that position starts at (0.5, 0.5) and
 * is replaced whenever the selected region changes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    internal class DefaultBeamPositionStrategy : IBeamPositionSelectionStrategy
    {
        /// <summary>
        /// Created in the constructor and owned by this object; every selection member forwards to
        /// it.
        /// </summary>
        private readonly ISelectionStrategy selectionStrategy;
        /// <summary>
        /// Null once a non-point region, or no region, is selected.
        /// </summary>
        private Point? beamPosition;

        public Point? BeamPosition
        {
            get { return beamPosition; }
        }
        public DefaultBeamPositionStrategy()
        {
            this.selectionStrategy = new MicroscopeImageViewerSelectionStrategy();
            this.beamPosition = new Point(0.5, 0.5);
        }

        public void OnDragStarted()
        {

        }

        public void OnDragComplete()
        {

        }

        /// <summary>
        /// Fixed values: this strategy never reports a drag and always claims a beam position
        /// controller; the drag and completion callbacks are no-ops.
        /// </summary>
        public bool IsDragging { get { return false; } }
        public bool HasBeamPositionController { get { return true; } }

        public bool IsSelectionEnabled
        {
            get { return selectionStrategy.IsSelectionEnabled; }
        }

        /// <summary>
        /// Handlers are attached directly to the inner strategy's event, so that strategy raises
        /// them.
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
            // Only a PointRegion carries a beam position; any other region type, or null, clears
            // it.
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
