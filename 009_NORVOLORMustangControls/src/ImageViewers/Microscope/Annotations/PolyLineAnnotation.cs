/*
 * Polyline annotation holding a display state, its vertices and two labels, each exposed through a
 * setter that raises PropertyChanged only on a real change. The constructor creates an empty point
 * collection, so Points is not null until a caller assigns null.
 */
using NORVOLOR.Mustang.Data.Image.Annotations;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
    public sealed class PolyLineAnnotation : AnnotationBase, IAcquisitionAreaDisplayState
    {
        #region Fields

        private AcquisitionAreaDisplayStates displayState;
        private PointCollection points;
        private string label;
        private string shortLabel;
        #endregion

        public PolyLineAnnotation()
        {
            points = new PointCollection();
        }

        #region Concrete properties


        public AcquisitionAreaDisplayStates DisplayState
        {
            get
            {
                return displayState;
            }

            set
            {
                if (this.displayState == value)
                {
                    return;
                }

                this.displayState = value;
                RaisePropertyChanged("DisplayState");
            }
        }

        /// <summary>
        /// Adding or moving points inside the existing collection raises no "Points" notification
        /// here; only assigning a different collection does.
        /// </summary>
        public PointCollection Points
        {
            get
            {
                return points;
            }
            set
            {
                // This is a reference comparison, so a new collection with the same points still
                // counts as a change.
                if (points == value)
                {
                    return;
                }
                points = value;
                RaisePropertyChanged("Points");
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
                // The inverted test gives the same behaviour as the early-return setters
                // elsewhere: equal text raises nothing.
                if (this.label != value)
                {
                    this.label = value;
                    RaisePropertyChanged("Label");
                }
            }
        }

        public string ShortLabel
        {
            get
            {
                return shortLabel;
            }

            set
            {
                if(this.shortLabel != value)
                {
                    this.shortLabel = value;
                    RaisePropertyChanged("ShortLabel");
                }
            }
        }
        #endregion
    }
}
