/*
 * Builds an exportable clone of the map reference coordinate system hover viewer with a fixed dark
 * background.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    public class MapReferenceCoordinateSystemViewerExport : CustomizableImageKeyExport<MapReferenceCoordinateSystemHoverViewer>
    {
        #region Constructor

        public MapReferenceCoordinateSystemViewerExport(MapReferenceCoordinateSystemHoverViewer original)
            : base(original)
        {
        }

        #endregion Constructor

        #region Clone Method Overrides

        protected override void SetViewerSpecificProperties(MapReferenceCoordinateSystemHoverViewer clone)
        {
            SolidColorBrush darkBackgroundColor =
                                 (SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF10314D");
            // The parsed brush is used only to get its colour, and the clone receives its own new
            // brush with that colour.
            clone.Background = new SolidColorBrush(darkBackgroundColor.Color);
        }

        protected override IEnumerable<DependencyProperty> DependencyPropertiesToCopy
        {
            get
            {
                // Content and DataContext are left out of the copy, so the clone keeps the content
                // and data context it set up itself instead of taking the original's.
                return base.DependencyPropertiesToCopy.Except(new DependencyProperty[] { ContentControl.ContentProperty, FrameworkElement.DataContextProperty });
            }
        }

        #endregion Clone Method Overrides
    }
}
