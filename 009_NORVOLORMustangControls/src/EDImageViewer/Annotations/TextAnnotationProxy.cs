/*
 * Presents a text annotation as two absolute points, text position and arrow end, though the
 * annotation itself keeps the arrow as an offset from its position; each setter rewrites both
 * values from the cached points.
 */
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Data.Image.Annotations;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.EDImageViewer.Annotations
{
    public class TextAnnotationProxy : NotificationBase
    {
        private TextAnnotation textAnnotation;

        #region Constructor(s)

        public TextAnnotationProxy(TextAnnotation textAnnotation)
        {
            this.textAnnotation = textAnnotation;

            textPosition = textAnnotation.Position;
            // Turns the stored offset into an absolute point: position (10,20) with arrow (5,-3)
            // gives an arrow end of (15,17).
            arrowEnd = textAnnotation.Position + (Vector)textAnnotation.Arrow;
        }

        #endregion

        private Point textPosition;

        public Point TextPosition
        {
            get { return textPosition; }
            set
            {
                textPosition = value;

                textAnnotation.Position = textPosition;
                // Recomputing the offset keeps the arrow end fixed on screen while the text moves.
                textAnnotation.Arrow = (Point)(arrowEnd - textPosition);
            }
        }

        private Point arrowEnd;

        public Point ArrowEnd
        {
            get { return arrowEnd; }
            set
            {
                arrowEnd = value;

                textAnnotation.Position = textPosition;
                textAnnotation.Arrow = (Point)(arrowEnd - textPosition);
            }
        }
    }
}
