/*
 * Draws a new ellipse annotation by dragging. MouseDown creates an EllipseAnnotation with the
 * default fill, line width and line colour, adds it to the displayed image's user annotations
 * under the write lock and captures the mouse. MouseMove and MouseUp resize it to the box spanned
 * by the press point and the current point, and MouseUp ends the drag with OnAnnotationFinished.
 */
using NORVOLOR.Mustang.Controls.ImageViewers;
using NORVOLOR.Mustang.Data.Image.Annotations;
using System;
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools 
{
    public sealed class EllipseEditorTool : AnnotationTool
	{
		#region Fields

		private Point start;
		private Point end;
		/// <summary>
		/// Annotation being drawn; it is already in the image's annotation list during the drag, so
		/// resizes appear while dragging.
		/// </summary>
		private EllipseAnnotation ellipse;

		#endregion

		#region Constructor

		public EllipseEditorTool()
		{
		}

		#endregion

		#region Methods
		
		protected override void UpdateCursor()
		{
            this.Cursor = this.CanAddAnnotations ? global::NORVOLOR.Mustang.Controls.Cursors.Ellipse : global::NORVOLOR.Mustang.Controls.Cursors.No;
		}

		public override void Load()
		{
			this.Dragging = false;
			base.Load();
		}

		public override void MouseMove(MouseEventArgs e)
		{      
			if (this.EditorVisual == null || this.ImageViewer == null)
				return;

			if (!Dragging)
				return;

			// On a fixed viewer the drag continues, but the ellipse is not resized until MouseUp.
			if (ImageViewer.GetFixed(this.ImageViewer))
				return;

			end = e.GetPosition(this.EditorVisual);
			end = GetTransformedPosition(end);
			CalculateRectangle();
			e.Handled = true;
		}

		public override void MouseDown(MouseButtonEventArgs e)
		{
            if (!this.CanAddAnnotations)
                return;

			start = e.GetPosition(this.EditorVisual);
			start = GetTransformedPosition(start);
			end = start;
			ellipse = new EllipseAnnotation();
            ellipse.BackgroundColor = MicroscopeImageViewerSettings.Default.FillColor;
            ellipse.LineWidth = MicroscopeImageViewerSettings.Default.LineWidth;
            ellipse.LineColor = MicroscopeImageViewerSettings.Default.LineColor;
			// Sizes the ellipse to zero at the press point before it is added.
			CalculateRectangle();

			using (this.ImageViewer.DisplayImage.UserAnnotations.WriteLock)
			{
				this.ImageViewer.DisplayImage.UserAnnotations.Add(ellipse);
			}

			this.ImageViewer.CaptureMouse();

			Annotation = ellipse;
			Dragging = true;

			e.Handled = true;
		}

		public override void MouseUp(MouseButtonEventArgs e)
		{
			if (this.EditorVisual == null)
				return;

			if (!Dragging)
				return;

			end = e.GetPosition(this.EditorVisual);
			end = GetTransformedPosition(end);
			CalculateRectangle();
			this.ImageViewer.ReleaseMouseCapture();
			Dragging = false;

			e.Handled = true;

			this.OnAnnotationFinished();
		}

		/// <summary>
		/// Normalises the two corners so width and height are never negative. Example: start (30,
		/// 40) and end (10, 70) give left 10, top 40, width 20, height 30.
		/// </summary>
		private void CalculateRectangle()
		{
            var top = Math.Min(start.Y, end.Y);
            var left = Math.Min(start.X, end.X);
            var width = Math.Abs(start.X - end.X);
            var height = Math.Abs(start.Y - end.Y);

            ellipse.Left = left;
            ellipse.Top = top;
            ellipse.Width = width;
            ellipse.Height = height;	
		}

		#endregion
	}
}
