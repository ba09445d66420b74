/*
 * Lets the user drag a single splitter annotation up and down on the displayed image. Like the
 * caliper tools, it never creates the annotation and only moves one already in the image's user
 * annotations. The splitter is found on the first hit test and cached. MouseDown starts a drag
 * when the press hits it, MouseMove passes only the pointer's Y to SetPosition, and MouseUp ends
 * the drag with OnAnnotationFinished. A north-south cursor shows while hovering over or dragging
 * the splitter.
 */
using System.Linq;
using NORVOLOR.Mustang.Controls.ImageViewers;
using NORVOLOR.Mustang.Controls.ImageViewers.Microscope;
using NORVOLOR.Mustang.Data.Image.Annotations;
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools 
{
    public class ImageSplitterTool : CaliperEditorTool
	{
		#region Fields

		private ImageSplitterAnnotation splitterCaliper;

        /// <summary>
        /// Null except while hovering over or dragging the splitter; when set, OnQueryCursor shows
        /// it instead of the base cursor.
        /// </summary>
        private Cursor caliperCursor = null;
        private ImageSplitterAnnotation draggingTool = null;

		#endregion

		#region Constructor

		public ImageSplitterTool()
		{
		}

		#endregion

		#region Methods
		
		protected override void UpdateCursor()
		{
			this.Cursor = this.CanAddAnnotations ? global::NORVOLOR.Mustang.Controls.Cursors.Arrow : global::NORVOLOR.Mustang.Controls.Cursors.No;
		}

		public override void MouseMove(MouseEventArgs e)
		{      
			if (this.EditorVisual == null || this.ImageViewer == null)
				return;

			if (ImageViewer.GetFixed(this.ImageViewer))
				return;

			var mousePos = GetTransformedPosition(e.GetPosition(this.EditorVisual));
						
            if (this.Dragging && draggingTool != null)
            {
                // Only the vertical coordinate moves the splitter, and no clamping is applied
                // here.
                draggingTool.SetPosition(mousePos.Y);
                this.caliperCursor = global::NORVOLOR.Mustang.Controls.Cursors.ScrollNS;
            }
            else
            {
                ImageSplitterAnnotation sel = GetSelectedCaliperAnnotation(mousePos);
                this.caliperCursor = sel == null ? null : global::NORVOLOR.Mustang.Controls.Cursors.ScrollNS;
            }
		}

        private ImageSplitterAnnotation GetSelectedCaliperAnnotation(Point currentPosition)
		{
			this.CheckAndReloadCalipersFromUserAnnotations();

            if (splitterCaliper != null && splitterCaliper.IsSelected(currentPosition))
                return splitterCaliper;

            return null;
		}

		public override void MouseDown(MouseButtonEventArgs e)
		{
			if (e.ClickCount > 1)
				return;

			if (!this.CanAddAnnotations)
				return;

			var mousePos = GetTransformedPosition(e.GetPosition(this.EditorVisual));

            // A press away from the splitter leaves draggingTool null and starts nothing.
            draggingTool = GetSelectedCaliperAnnotation(mousePos);

            if (draggingTool != null)
            {
                draggingTool.SetPosition(mousePos.Y);

				this.ImageViewer.CaptureMouse();

                Annotation = draggingTool;
				this.Dragging = true;
            }
		}

		public override void MouseRightButtonDown(MouseEventArgs e)
		{
		}

		#endregion

		#region Private

		/// <summary>
		/// Get and lock onto the corent image annotations
		/// </summary>
		private void CheckAndReloadCalipersFromUserAnnotations()
		{
			// Searched only while nothing is cached. If the image has no splitter, the search
			// repeats on every hit test, and once one is found it is never refreshed. With several
			// splitters, the first in collection order is used.
			if (splitterCaliper == null)
			{
				using (this.ImageViewer.DisplayImage.UserAnnotations.WriteLock)
				{
					var splitterAnnotation = this.ImageViewer.DisplayImage.UserAnnotations.Where(a => a is ImageSplitterAnnotation).FirstOrDefault();

					if (splitterAnnotation != null)
					{
						splitterCaliper = splitterAnnotation as ImageSplitterAnnotation;
					}
				}
			}
		}

		#endregion Private

		#region MouseListener

		public override void MouseUp(MouseButtonEventArgs e)
		{
			if (!this.Dragging)
				return;
			
			this.ImageViewer.ReleaseMouseCapture();
			this.Dragging = false;

			// Clearing draggingTool returns MouseMove to hover hit-testing.
			this.draggingTool = null;

			this.OnAnnotationFinished();
		}

        #endregion

        #region Cursor

        public override void OnQueryCursor(QueryCursorEventArgs e)
        {
            if (this.caliperCursor != null)
            {
                e.Cursor = this.caliperCursor;
                e.Handled = true;
            }
            else
            {
                base.OnQueryCursor(e);
            }
        }

        #endregion
    }
}
