/*
 * Acquisition-area annotation that also carries linescan position details and raises
 * PropertyChanged when a different instance is assigned.
 */
using NORVOLOR.Mustang.Data;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
    public class LinescanAnnotation : AcquisitionAreaAnnotation
    {
        #region Fields

        private LinescanPositionInfo positionInfo;

        #endregion

        #region Concrete properties


        public LinescanPositionInfo PositionInfo
        {
            get
            {
                return positionInfo;
            }

            set
            {
                // The casts to object force a reference comparison, so a distinct instance with
                // equal content still replaces the field and notifies.
                if ((object)positionInfo == (object)value)
                {
                    return;
                }

                positionInfo = value;
                RaisePropertyChanged("PositionInfo");
            }
        }

        #endregion
    }
}
