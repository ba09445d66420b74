/*
 * Lets an ellipse annotation be edited through two handle points, the top-centre and left-centre
 * of its bounds, which the constructor derives from the ellipse. Setting either handle rebuilds
 * the ellipse around the centre (Top.X, Left.Y), with radii taken from the distances between the
 * handles.
 */
using NORVOLOR.Mustang.Common;

using NORVOLOR.Mustang.Data.Image.Annotations;

using System;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
    public class EllipseAnnotationProxy : NotificationBase
    {
        #region Fields

        private EllipseAnnotation ellipseAnnotation;

        private Point top;

        private Point left;

        #endregion

        #region Constructors

        public EllipseAnnotationProxy(EllipseAnnotation ellipseAnnotation)
        {
            this.ellipseAnnotation = ellipseAnnotation;

            // Example: an ellipse at Left 10, Top 20, Width 40, Height 30 gives top (30, 20) and
            // left (10, 35).
            top = new Point(ellipseAnnotation.Left + 0.5 * ellipseAnnotation.Width, ellipseAnnotation.Top);
            left = new Point(ellipseAnnotation.Left, ellipseAnnotation.Top + 0.5 * ellipseAnnotation.Height);
        }

        #endregion

        #region Concrete properties
        #region Top ℗Ⓜ
        public Point Top
        {
            get
            {
                return top;
            }

            set
            {
                top = value;

                // Continuing the example, setting Top to (30, 15) gives centre (30, 35), radiusY
                // 20 and radiusX 20, so the ellipse becomes Left 10, Top 15, Width 40, Height 40.
                // Math.Abs keeps the radii positive when a handle is dragged past the centre.
                double deltaX = top.X;

                double deltaY = left.Y;

                double radiusY = Math.Abs(top.Y - left.Y);

                double radiusX = Math.Abs(left.X - top.X);

                ellipseAnnotation.Left = deltaX - radiusX;

                ellipseAnnotation.Top = deltaY - radiusY;

                ellipseAnnotation.Width = 2 * radiusX;

                ellipseAnnotation.Height = 2 * radiusY;

            }
        }
        #endregion

        #region Left ℗Ⓜ
        public Point Left
        {
            get
            {
                return left;
            }

            set
            {
                left = value;

                // Same rebuild as the Top setter; here the new left.Y moves the centre's vertical
                // coordinate.
                double deltaX = top.X;

                double deltaY = left.Y;

                double radiusY = Math.Abs(top.Y - left.Y);

                double radiusX = Math.Abs(left.X - top.X);

                ellipseAnnotation.Left = deltaX - radiusX;

                ellipseAnnotation.Top = deltaY - radiusY;

                ellipseAnnotation.Width = 2 * radiusX;

                ellipseAnnotation.Height = 2 * radiusY;

            }
        }
        #endregion
        #endregion
    }
}
