/*
 * Read-only event data for a selection that resolved to a single field: the field's image info,
 * the chosen point normalised to that field, and a multi-select flag. All three values are set by
 * the constructor and exposed only through getters, so no handler can change what later handlers
 * see.
 */
using System;
using System.Windows;


namespace NORVOLOR.Mustang.Controls.Automation
{
    /// <summary>
    /// Used to send selection events when only a single field has been selected.
    /// </summary>
    public class SelectedPointEventArgs : EventArgs
    {
        private ImageInfo selectedDisplayImage;
        private Point selectedPointInFieldNormalised;
        private bool isMultiSelect;

        public SelectedPointEventArgs(ImageInfo selectedDisplayImage, Point selectedPointInFieldNormalised, bool isMultiSelect)
        {
            this.selectedDisplayImage = selectedDisplayImage;
            this.selectedPointInFieldNormalised = selectedPointInFieldNormalised;
            this.isMultiSelect = isMultiSelect;
        }

        public ImageInfo SelectedDisplayImage
        {
            get { return selectedDisplayImage; }
        }

        public Point SelectedPointInFieldNormalised
        {
            get { return selectedPointInFieldNormalised; }
        }

        public bool IsMultiSelect
        {
            get { return isMultiSelect; }
        }
    }
}
