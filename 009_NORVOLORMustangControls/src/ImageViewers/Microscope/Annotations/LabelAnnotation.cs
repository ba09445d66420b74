/*
 * Annotation holding a text label and the point where it sits. Both setters return early on an
 * equal value, so repeated assignments raise no PropertyChanged.
 */
using NORVOLOR.Mustang.Data.Image.Annotations;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
    public class LabelAnnotation : AnnotationBase
    {
        #region Fields

        private Point position;
        private string label;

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

        public string Label
        {
            get
            {
                return label;
            }

            set
            {
                // String == compares content, so assigning a different string instance with the
                // same text is a no-op.
                if (this.label == value)
                {
                    return;
                }

                this.label = value;
                RaisePropertyChanged("Label");
            }
        }



        #endregion
    }
}
