using System.Windows;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Data.Image;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// An item to be displayed in an ImageList
    /// has an image key
    /// </summary>
    public class CustomizableImageItem : NotificationBase, IImageListItemWithImageLayer
    {
        #region Private Variables
        private ImageKeyMode imageKeyMode;
        private string imageKeyDataTemplateName;
        

        private ImageLayer imageLayer;

        private string textOverride;

        #endregion
        #region Properties

        /// <summary>
        /// The type of visualization to use for the image key
        /// </summary>
        public ImageKeyMode ImageKeyMode
        {
            get { return imageKeyMode; }
            set
            {
                // Unchanged values raise no PropertyChanged.
                if (imageKeyMode == value) { return; }
                imageKeyMode = value;
                RaisePropertyChanged("ImageKeyMode");
            }
        }

        /// <summary>
        /// The DataTemplate resource to use for the image key
        /// </summary>
        public string ImageKeyDataTemplateName
        {
            get { return imageKeyDataTemplateName; }
            set
            {
                if (imageKeyDataTemplateName == value) { return; }
                imageKeyDataTemplateName = value;
                RaisePropertyChanged("ImageKeyDataTemplateName");
            }
        }

        /// <summary>
        /// The data source of the image key
        /// </summary>
        public ImageLayer ImageLayer
        {
            get { return imageLayer; }
            set
            {
                if (imageLayer == value) { return; }
                imageLayer = value;
                RaisePropertyChanged("ImageLayer");
            }
        }


        
        /// <summary>
        /// The override for the text
        /// </summary>
        public string TextOverride
        {
            get { return textOverride; }
            set
            {
                // SetProperty is used here in place of the manual compare-and-raise pattern of the
                // other setters.
                this.SetProperty(ref textOverride, value, "TextOverride");
            }
        }

        #endregion
        #region Public Methods
        /// <summary>
        /// Determines whether this instance is similar image key item.
        /// </summary>
        /// <param name="other">The other instance.</param>
        public bool Similar(IImageListItemBase other)
        {
            return Similar(this, other);
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Two null items are similar, and one null item is not. Items that expose an image layer
        /// match only items that also expose one, and their layers are compared by reference, not
        /// by value. The template name and the key mode must also be equal. TextOverride is
        /// ignored.
        /// </summary>
        protected static bool Similar(IImageListItemBase item1, IImageListItemBase item2)
        {
            if (item1 == null && item2 == null) { return true; }
            if (item1 == null || item2 == null) { return false; }

            var image1 = item1 as IImageListItemWithImageLayer;
            var image2 = item2 as IImageListItemWithImageLayer;
            if (image1 != null && image2 == null) { return false; }
            if (image1 == null && image2 != null) { return false; }
            if (image1 != null && image2 != null &&
                !ReferenceEquals(image1.ImageLayer, image2.ImageLayer))
            { return false; }

            return item1.ImageKeyDataTemplateName == item2.ImageKeyDataTemplateName &&
                item1.ImageKeyMode == item2.ImageKeyMode &&
                ReferenceEquals(image1.ImageLayer, image2.ImageLayer);
        }

        public override int GetHashCode()
        {
            // Combines the same three values that Similar compares, with null counting as 0. The
            // properties are settable, so the hash changes when any of them changes. An item
            // should not be mutated while it is held as a hash key.
            return (ImageKeyDataTemplateName?.GetHashCode() ?? 0) ^ ImageKeyMode.GetHashCode() ^ (ImageLayer?.GetHashCode() ?? 0);
        }
        #endregion

    }
}
