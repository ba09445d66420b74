/*
 * Annotation holding a point position and a background colour of its own, each raising
 * PropertyChanged only when the value actually changes.
 */
using NORVOLOR.Mustang.Data.Image.Annotations;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
    public class InfoPositionAnnotation : AnnotationBase
    {
        #region Fields

        private Point position;
        /// <summary>
        /// The default is alpha 128 of 255, so the colour is about half transparent, with full red
        /// and blue and no green.
        /// </summary>
        private Color backgroundColor = Color.FromArgb(128, 255, 0, 255);

        #endregion

        #region Concrete properties


        public Point Position
        {
            get
            {
                return position;
            }

            set
            {
                if (position == value)
                {
                    return;
                }

                position = value;
                RaisePropertyChanged("Position");
            }
        }


        /// <summary>
        /// The new modifier hides the base class's BackgroundColor, so code that reaches this
        /// object through an AnnotationBase reference reads and writes the base member, not this
        /// field.
        /// </summary>
        public new Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }

            set
            {
                if (this.backgroundColor == value)
                {
                    return;
                }

                this.backgroundColor = value;
                RaisePropertyChanged("BackgroundColor");
            }
        }

        #endregion
    }
}
