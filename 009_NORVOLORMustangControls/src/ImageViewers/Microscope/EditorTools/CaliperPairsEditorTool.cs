/*
 * Lets the user drag four caliper lines, two vertical and two horizontal, that already exist in
 * the displayed image's user annotations; the tool never creates them. On the first hit test it
 * caches the four CaliperPairsAnnotation instances. MouseDown then picks the one under the
 * pointer, MouseMove moves it with clamping so each line stays left of or above its partner, and
 * MouseUp ends the drag and calls OnAnnotationFinished. Hover and drag state become a resize
 * cursor that OnQueryCursor hands to the viewer.
 */
using System.Linq;
using NORVOLOR.Mustang.Controls.ImageViewers;
using NORVOLOR.Mustang.Controls.ImageViewers.Microscope;
using NORVOLOR.Mustang.Data.Image.Annotations;
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools 
{
    public sealed class CaliperPairsEditorTool : CaliperEditorTool
	{
		#region Fields

		/// <summary>
		/// The four cached calipers start null and are assigned together, so they are either all
		/// null or all set.
		/// </summary>
		private CaliperPairsAnnotation verticalLeftCalipers;
		private CaliperPairsAnnotation verticalRightCalipers;
		private CaliperPairsAnnotation horizontalTopCalipers;
		private CaliperPairsAnnotation horizontalBottomCalipers;

        /// <summary>
        /// Cursor chosen by SetCursor from the last mouse move; null means OnQueryCursor defers to
        /// the base cursor.
        /// </summary>
        private Cursor caliperCursor = null;
        /// <summary>
        /// The caliper being dragged between MouseDown and MouseUp; null when no drag is in
        /// progress.
        /// </summary>
        private CaliperPairsAnnotation draggingTool = null;

		#endregion

		#region Constructor

		public CaliperPairsEditorTool()
		{
		}

		#endregion

		#region Methods
		
		/// <summary>
		/// Arrow when annotations may be edited, otherwise the No cursor; the per-caliper resize
		/// cursor is applied separately through OnQueryCursor.
		/// </summary>
		protected override void UpdateCursor()
		{
			this.Cursor = this.CanAddAnnotations ? global::NORVOLOR.Mustang.Controls.Cursors.Arrow : global::NORVOLOR.Mustang.Controls.Cursors.No;
		}

		public override void MouseMove(MouseEventArgs e)
		{      
			if (this.EditorVisual == null || this.ImageViewer == null)
				return;

			// A fixed viewer ignores movement entirely, so neither dragging nor hover cursor
			// updates happen.
			if (ImageViewer.GetFixed(this.ImageViewer))
				return;

			var mousePos = GetTransformedPosition(e.GetPosition(this.EditorVisual));
						
            // While dragging, the caught caliper follows the pointer, clamped against its partner,
            // and keeps its resize cursor even if the pointer leaves the line.
            if (this.Dragging && draggingTool != null)
            {
                draggingTool.SetPosition(ClampPosition(mousePos));

                this.SetCursor(draggingTool.CaliperIdentifier);
            }
            else
            {
                // Not dragging: hit-test the pointer so the cursor becomes a resize arrow only
                // over a caliper.
                CaliperPairsAnnotation sel = GetSelectedCaliperAnnotation(mousePos);
                this.SetCursor(sel == null ? CaliperPairIdentifier.None : sel.CaliperIdentifier);
            }
		}

        /// <summary>
        /// Keeps the dragged line at least 0.01 away from the opposite line of its pair, changing
        /// only the constrained axis. Example: with the right caliper at X 0.6, dragging the left
        /// one to X 0.65 gives max 0.59 and returns (0.59, Y); X 0.4 passes through unchanged.
        /// Relies on the cached partner fields.
        /// </summary>
        private Point ClampPosition(Point mousePositionNormalised)
        {
            switch (draggingTool.CaliperIdentifier)
            {
                case CaliperPairIdentifier.VerticalLeft:
                    double max = verticalRightCalipers.Start.X - 0.01;
                    return mousePositionNormalised.X >= max ? new Point(max, mousePositionNormalised.Y) : mousePositionNormalised;

                case CaliperPairIdentifier.VerticalRight:
                    double min = verticalLeftCalipers.Start.X + 0.01;
                    return mousePositionNormalised.X <= min ? new Point(min, mousePositionNormalised.Y) : mousePositionNormalised;

                case CaliperPairIdentifier.HorizontalTop:
                    max = horizontalBottomCalipers.Start.Y - 0.01;
                    return mousePositionNormalised.Y >= max ? new Point(mousePositionNormalised.X, max) : mousePositionNormalised;

                case CaliperPairIdentifier.HorizontalBottom:
                    min = horizontalTopCalipers.Start.Y + 0.01;
                    return mousePositionNormalised.Y <= min ? new Point(mousePositionNormalised.X, min) : mousePositionNormalised;

                default:
                    return mousePositionNormalised;
            }
        }

        /// <summary>
        /// Checks in a fixed order, left, right, top, bottom, so where two calipers are hit at once
        /// the earlier one wins.
        /// </summary>
        private CaliperPairsAnnotation GetSelectedCaliperAnnotation(Point currentPosition)
		{
			this.CheckAndReloadCalipersFromUserAnnotations();

            if (verticalLeftCalipers != null && verticalLeftCalipers.IsSelected(currentPosition))
                return verticalLeftCalipers;

            if (verticalRightCalipers != null && verticalRightCalipers.IsSelected(currentPosition))
                return verticalRightCalipers;

            if (horizontalTopCalipers != null && horizontalTopCalipers.IsSelected(currentPosition))
                return horizontalTopCalipers;

            if (horizontalBottomCalipers != null && horizontalBottomCalipers.IsSelected(currentPosition))
                return horizontalBottomCalipers;

            return null;
		}

		public override void MouseDown(MouseButtonEventArgs e)
		{
			// Double clicks are ignored so they neither start nor restart a drag.
			if (e.ClickCount > 1)
				return;

			if (!this.CanAddAnnotations)
				return;

			var mousePos = GetTransformedPosition(e.GetPosition(this.EditorVisual));

            // Only a press on an existing caliper starts a drag; a press elsewhere does nothing.
            draggingTool = GetSelectedCaliperAnnotation(mousePos);

            if (draggingTool != null)
            {
                // The caliper jumps to the clamped press position at once, before any movement.
                draggingTool.SetPosition(ClampPosition(mousePos));

				// Capturing the mouse keeps MouseMove and MouseUp coming to this tool when the
				// pointer leaves the viewer during the drag.
				this.ImageViewer.CaptureMouse();

                Annotation = draggingTool;
				this.Dragging = true;
            }
		}

		/// <summary>
		/// Right button presses do nothing in this tool; the empty override replaces the base
		/// behaviour.
		/// </summary>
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
			// Reloads only while a cache slot is empty; once all four are set they are never
			// refreshed from the collection.
			if (verticalLeftCalipers == null || verticalRightCalipers == null || horizontalBottomCalipers == null || horizontalTopCalipers == null)
			{
				using (this.ImageViewer.DisplayImage.UserAnnotations.WriteLock)
				{
					var caliperAnnotations = this.ImageViewer.DisplayImage.UserAnnotations.Where(a => a is CaliperPairsAnnotation).ToList();
	
					// Assigns only when exactly four caliper annotations exist, by their order in
					// the collection: first left, second right, third top, fourth bottom. Any
					// other count leaves the fields unchanged.
					if (caliperAnnotations.Count == 4)
					{
						verticalLeftCalipers = caliperAnnotations[0] as CaliperPairsAnnotation;
						verticalRightCalipers = caliperAnnotations[1] as CaliperPairsAnnotation;
						horizontalTopCalipers = caliperAnnotations[2] as CaliperPairsAnnotation;
						horizontalBottomCalipers = caliperAnnotations[3] as CaliperPairsAnnotation;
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
			
			// Release the capture taken in MouseDown before clearing the drag state and reporting
			// the finished annotation.
			this.ImageViewer.ReleaseMouseCapture();
			this.Dragging = false;

			this.draggingTool = null;

			this.OnAnnotationFinished();
		}

        #endregion

        #region Cursor

        /// <summary>
        /// Vertical calipers get the east-west cursor and horizontal ones the north-south cursor;
        /// None clears it.
        /// </summary>
        private void SetCursor(CaliperPairIdentifier caliperIdentifier)
        {
            switch (caliperIdentifier)
            {
                case CaliperPairIdentifier.VerticalLeft:
                case CaliperPairIdentifier.VerticalRight:
                    this.caliperCursor = global::NORVOLOR.Mustang.Controls.Cursors.ScrollWE;
                    break;

                case CaliperPairIdentifier.HorizontalTop:
                case CaliperPairIdentifier.HorizontalBottom:
                    this.caliperCursor = global::NORVOLOR.Mustang.Controls.Cursors.ScrollNS;
                    break;

                default:
                    this.caliperCursor = null;
                    break;
            }
        }

        /// <summary>
        /// Overrides the viewer's cursor only while a caliper cursor is set; otherwise the base
        /// tool decides.
        /// </summary>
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
