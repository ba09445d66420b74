/*
 * Lets a rectangle annotation be edited through two corner handles taken from its bounds. Setting
 * either corner rebuilds the rectangle as the box spanning both corners, so the width and height
 * stay non-negative even when a handle is dragged past the other one.
 */
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Data.Image.Annotations;
using System;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
    public class RectangleAnnotationProxy : NotificationBase
    {
        #region Fields

        private RectangleAnnotation rectangleAnnotation;

        private Point topLeft;

        private Point bottomRight;

        #endregion

        #region Constructors


        public RectangleAnnotationProxy(RectangleAnnotation rectangleAnnotation)
        {
            this.rectangleAnnotation = rectangleAnnotation;

            this.topLeft = new Point(rectangleAnnotation.Left, rectangleAnnotation.Top);
            // Example: Left 10, Top 10, Width 40, Height 30 gives topLeft (10, 10) and bottomRight
            // (50, 40).
            this.bottomRight = new Point(rectangleAnnotation.Left + rectangleAnnotation.Width, rectangleAnnotation.Top + rectangleAnnotation.Height);
        }

        #endregion

        #region Concrete properties
        #region TopLeft ℗Ⓜ
        public Point TopLeft
        {
            get
            {
                return topLeft;
            }

            set
            {
                topLeft = value;

                // Continuing the example, setting TopLeft to (60, 5) gives x 50, y 5, w 10, h 35.
                // The stored handle keeps (60, 5) even though it is now the right edge.
                double x = Math.Min(topLeft.X, bottomRight.X);

                double y = Math.Min(topLeft.Y, bottomRight.Y);

                double w = Math.Abs(topLeft.X - bottomRight.X);

                double h = Math.Abs(topLeft.Y - bottomRight.Y);

                this.rectangleAnnotation.Left = x;

                this.rectangleAnnotation.Top = y;

                this.rectangleAnnotation.Width = w;

                this.rectangleAnnotation.Height = h;
            }
        }
        #endregion

        #region BottomRight ℗Ⓜ
        public Point BottomRight
        {
            get
            {
                return bottomRight;
            }

            set
            {
                bottomRight = value;

                // Same bounding-box rebuild as the TopLeft setter, using the new bottom-right
                // handle.
                double x = Math.Min(topLeft.X, bottomRight.X);

                double y = Math.Min(topLeft.Y, bottomRight.Y);

                double w = Math.Abs(topLeft.X - bottomRight.X);

                double h = Math.Abs(topLeft.Y - bottomRight.Y);

                this.rectangleAnnotation.Left = x;

                this.rectangleAnnotation.Top = y;

                this.rectangleAnnotation.Width = w;

                this.rectangleAnnotation.Height = h;

            }
        }
        #endregion
        #endregion
    }
}
