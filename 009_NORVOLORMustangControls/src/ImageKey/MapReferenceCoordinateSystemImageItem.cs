/*
 * Holds the state of one map reference coordinate system entry in an image key list and raises
 * change notifications for data binding. Each setter stores a value and notifies only when the
 * value differs from the current one. Similar compares two list items by template name, key mode
 * and, when both carry one, image layer.
 */
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Data.Image.EbsdMap;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    public class MapReferenceCoordinateSystemImageItem : NotificationBase, IImageListItemBase
    {
        #region Constructor

        public MapReferenceCoordinateSystemImageItem()
        {
        }

        #endregion Constructor

        #region IImageListItem Properties

        private ImageKeyMode imageKeyMode;

        public ImageKeyMode ImageKeyMode
        {
            get
            {
                return imageKeyMode;
            }
            set
            {
                // Every setter in this class uses the same compare-then-notify pattern, so
                // reassigning an equal value raises no PropertyChanged event.
                if (imageKeyMode != value)
                {
                    imageKeyMode = value;
                    RaisePropertyChanged("ImageKeyMode");
                }
            }
        }

        private string imageKeyDataTemplateName;

        public string ImageKeyDataTemplateName
        {
            get
            {
                return imageKeyDataTemplateName;
            }
            set
            {
                if (imageKeyDataTemplateName != value)
                {
                    imageKeyDataTemplateName = value;
                    RaisePropertyChanged("ImageKeyDataTemplateName");
                }
            }
        }
        #endregion IImageListItem Properties

        #region ReferenceCoordinateSystem Property

        private MapReferenceCoordinateSystemAngle omega;
        public MapReferenceCoordinateSystemAngle Omega
        {
            get
            {
                return omega;
            }
            set
            {
                if (omega != value)
                {
                    omega = value;
                    RaisePropertyChanged("Omega");
                }
            }
        }

        #endregion ReferenceCoordinateSystem Property

        #region IImageListItemBase Implementation

        public bool Similar(IImageListItemBase other)
        {
            return Similar(this, other);
        }

        /// <summary>
        /// Two nulls count as similar and exactly one null counts as not similar, so callers can
        /// pass null without checking first.
        /// </summary>
        protected static bool Similar(IImageListItemBase item1, IImageListItemBase item2)
        {
            if (item1 == null && item2 == null)
            {
                return true;
            }
            if (item1 == null || item2 == null)
            {
                return false;
            }

            IImageListItemWithImageLayer layerItem1 = item1 as IImageListItemWithImageLayer;
            IImageListItemWithImageLayer layerItem2 = item2 as IImageListItemWithImageLayer;

            // Layers are compared only when both items expose one. If only one does, the ternary
            // compares a null reference with a non-null one and returns false; if neither does, it
            // returns true. Omega plays no part, so two entries that differ only in angle are
            // similar.
            return item1.ImageKeyDataTemplateName == item2.ImageKeyDataTemplateName &&
                   item1.ImageKeyMode == item2.ImageKeyMode &&
                   (layerItem1 == null || layerItem2 == null
                        ? layerItem1 == layerItem2
                        : layerItem1.ImageLayer == layerItem2.ImageLayer);
        }

        #endregion IImageListItemBase Implementation

        #region Override of Object

        public override int GetHashCode()
        {
            // A null template name contributes 0. Omega is left out, as in Similar, so items that
            // differ only in angle have the same hash.
            return (ImageKeyDataTemplateName == null ? 0 : ImageKeyDataTemplateName.GetHashCode()) ^ ImageKeyMode.GetHashCode();
        }

        #endregion Override of Object
    }
}
