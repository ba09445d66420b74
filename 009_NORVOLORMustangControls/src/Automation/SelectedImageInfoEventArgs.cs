using System;
using System.Collections.ObjectModel;


namespace NORVOLOR.Mustang.Controls.Automation
{
    /// <summary>
    /// Used to send selection events when multiple montage viewer fields have been selected
    /// Multiple selection occurs when the user has zoomed out and so the area under the mouse pointer contains multiple montage viewer fields.
    /// </summary>
    public class SelectedImageInfoEventArgs : EventArgs
    {
        /// <summary>
        /// The caller's collection is stored, not copied, so handlers see later changes made to it.
        /// </summary>
        private Collection<ImageInfo> selectedDisplayImages;

        public SelectedImageInfoEventArgs(Collection<ImageInfo> selectedDisplayImages)
        {
            this.selectedDisplayImages = selectedDisplayImages;
        }

        public Collection<ImageInfo> SelectedDisplayImages
        {
            get { return selectedDisplayImages; }
        }
    }
}
