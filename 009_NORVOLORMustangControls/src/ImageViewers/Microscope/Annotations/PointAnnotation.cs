/*
 * Acquisition-area annotation marking a single point, and raising PropertyChanged only when the
 * position actually changes.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
    public class PointAnnotation : AcquisitionAreaAnnotation
    {
        #region Fields

        private Point position;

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

        #endregion
    }
}
