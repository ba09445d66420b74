/*
 * Zooms the microscope viewer to a rectangle dragged by the user. MarqueeZoomTool supplies the
 * rectangle drag and a zoom cursor, and hands each finished selection to MarqueeZoomStrategy. The
 * strategy reports selection as disabled while the viewer is locked. On completion it either zooms
 * about the click point when the drag is tiny, or sets the viewer's origin and baseline from the
 * dragged rectangle. In both cases it then clears the viewer's selection.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using NORVOLOR.Mustang.Controls;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    internal class MarqueeZoomStrategy : MicroscopeImageViewerSelectionStrategy
    {
        /// <summary>
        /// The factor passed to ZoomAboutPoint when the drag is too small to count as a rectangle;
        /// that branch is marked as zooming out.
        /// </summary>
        private const double MARQUEE_ZOOM_PERCENT = 0.8;

        public override bool IsSelectionEnabled
        {
            get
            {
                if ( ! base.IsSelectionEnabled)
                    return false;

                // A locked viewer disables the marquee even when the base checks on the displayed
                // image pass.
                if (ImageViewer.GetLocked(this.EDImageViewer))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Used by a selection tool to set itself.
        /// </summary>
        /// <param name="tool">The tool.</param>
        public override void SetSelectionTool(SelectionEditorTool tool)
        {
            base.SetSelectionTool(tool);
        }

        public override void OnSelectionComplete()
        {
            if (!IsSelectionEnabled)
                return;

            Rect selectionRectBitmap = this.SelectionTool.SelectedRegion.BoundingBox;
            // The region is kept in bitmap coordinates; Transform maps it to editor coordinates so
            // it can be compared with the system drag thresholds.
            Rect selectionRect = this.SelectionTool.Transform.TransformBounds(selectionRectBitmap);
            
            // Both sides must be under the threshold for a click. With thresholds of 4, a 2x3 drag
            // zooms about its corner, while a 2x50 drag falls through to the rectangle branch.
            if (selectionRect.Width < SystemParameters.MinimumHorizontalDragDistance &&
                selectionRect.Height < SystemParameters.MinimumVerticalDragDistance)
            {
                // zoom out
                SelectionTool.ZoomAboutPoint(MARQUEE_ZOOM_PERCENT, selectionRect.Location);
            }
            else
            {
                // Origin and baseline take the untransformed bitmap rectangle, and only its width
                // becomes the baseline.
                ImageViewer.SetOrigin(EDImageViewer, selectionRectBitmap.TopLeft);
                ImageViewer.SetBaseline(EDImageViewer, selectionRectBitmap.Width);
            }

            // The rectangle is used up by the zoom, so the viewer's selection is reset in both
            // branches.
            EDImageViewer.Selection = null;
        }

        protected override void OnViewerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewerPropertyChanged(sender, e);
            // On top of the base handling of DisplayImage, a Name change also raises
            // IsSelectionEnabledChanged so listeners read IsSelectionEnabled again.
            if (e.PropertyName == "Name")
                OnIsSelectionEnabledChanged(EventArgs.Empty);

        }
   }

    /// <summary>
    /// An editor tool that is used to zoom into a particular area of the image.
    /// </summary>
    public class MarqueeZoomTool : RectangleSelectionEditorTool
    {
       
        public MarqueeZoomTool() : base(new MarqueeZoomStrategy())
        {   
        }

        protected override Cursor CreateSelectionCursor()
        {
            return Cursors.Zoom;
        }

    }
}
