using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Controls.ImageViewers;
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Data.Image.Annotations;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{

    /// <summary>
    /// Editor tool for defining laser analysis area.
    /// </summary>
    public sealed class LamAreaDefinitionEditorTool : AnnotationTool
    {
        private bool dragging;
        private Point previousPoint;

        public LamAreaDefinitionEditorTool()
            : base()
        {
            
        }

        public override void MouseLeave(MouseEventArgs e)
        {
            // Leaving the viewer ends a pan, so moving back in with the button still held does not
            // pan.
            dragging = false;
        }

        /// <summary>
        /// Handles the <see cref="UIElement.MouseMove"/> event when the mouse button is
        /// down to support dragging of the origin of the image view.
        /// </summary>
        /// <param name="e">The EventArgs{MouseButtonEventArgs} that describes the event.</param>
        public override void MouseMove(MouseEventArgs e)
        {
            if (!dragging)
                return;

            ImageViewer imageViewer = this.ImageViewer;
            if (imageViewer == null)
                return;

            // A locked viewer is neither panned nor given new selections.
            if (ImageViewer.GetLocked(imageViewer))
                return;

            // Adjust offset to account for scale factor of the the transform.
            double transformFactor = Math.Sqrt(Math.Abs(ImageViewer.GetTransform(imageViewer).Value.Determinant));

            // Update mouse position
            Point newPoint = Mouse.GetPosition(Application.Current.MainWindow);
            
            // Calculate mouse drag
            Vector diff =(newPoint - previousPoint) / transformFactor;

            // update previous point
            previousPoint = newPoint;

            // Update origin 
            Point newOrigin = ImageViewer.GetOrigin(imageViewer) - diff;
            ImageViewer.SetOrigin(imageViewer, newOrigin);
        }

        protected override void UpdateCursor()
        {
            Cursor = Cursors.Cross;
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            ImageViewer imageViewer = this.ImageViewer;
            if (imageViewer == null)
                return;

            if (ImageViewer.GetLocked(imageViewer))
                return;

            // previousPoint is reset on every press so the first move of a pan has no jump.
            previousPoint = Mouse.GetPosition(Application.Current.MainWindow);
            // check if we have clicked on a user annotation
            if(this.ImageViewer.CanSelectUserAnnotation(e.GetPosition(this.ImageViewer)))
            {
                this.ImageViewer.SelectUserAnnotation(e.GetPosition(this.ImageViewer));
            }
            else
            {
                this.ImageViewer.UnselectAllAnnotations();
                // Only a press on empty space starts a pan; pressing an annotation selects it
                // instead.
                dragging = true;
            }
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            dragging = false;
        }

        public override void MouseDoubleClick(MouseButtonEventArgs e)
        {
            FiducialMarkerAnnotation marker = new FiducialMarkerAnnotation();
            Point point = e.GetPosition(this.EditorVisual);
            marker.Marker = GetTransformedPosition(point);
            marker.LineColor = Colors.Aqua;
            // The write lock keeps the marker from being added while another thread is reading the
            // annotations.
            using (this.ImageViewer.DisplayImage.UserAnnotations.WriteLock)
            {
                this.ImageViewer.DisplayImage.UserAnnotations.Add(marker);
            }
        }

    }
}
