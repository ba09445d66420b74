/*
 * Base annotation adding a Visible flag, false by default, that raises PropertyChanged only when
 * the flag actually changes.
 */
using NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
    public class VisibleAnnotationBase : AnnotationBase
    {
        private bool visible;

        #region Concrete properties

        public bool Visible
        {
            get
            {
                return visible;
            }

            set
            {
                if (visible == value)
                {
                    return;
                }

                visible = value;
                RaisePropertyChanged("Visible");
            }
        }

        #endregion
    }
}
