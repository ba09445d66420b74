/*
 * Prepares an image-export copy of a PhaseDiscriminationStatisticsHoverViewer through
 * CustomizableImageKeyExport. It gives the clone a fixed dark background and leaves content and
 * data context out of the copied dependency properties.
 */
using NORVOLOR.Mustang.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    public class PhaseDiscriminationStatisticsHoverViewerExport : CustomizableImageKeyExport<PhaseDiscriminationStatisticsHoverViewer>
    {
        public PhaseDiscriminationStatisticsHoverViewerExport(PhaseDiscriminationStatisticsHoverViewer original)
            : base(original)
        {
        }

        protected override void SetViewerSpecificProperties(PhaseDiscriminationStatisticsHoverViewer clone)
        {
            var converter = new BrushConverter();
            // The hex string is parsed by BrushConverter and only its Color is kept, so the clone
            // gets a new brush of its own.
            var color = (SolidColorBrush)(converter.ConvertFrom("#FF10314D"));
            clone.Background = new SolidColorBrush(color.Color);
        }

        protected override IEnumerable<DependencyProperty> DependencyPropertiesToCopy
        {
            // Content and DataContext are removed from the inherited list of properties to copy,
            // so this list does not carry them from the original to the clone.
            get { return base.DependencyPropertiesToCopy.Except(new DependencyProperty[] { ContentControl.ContentProperty, FrameworkElement.DataContextProperty }); }
        }
    }
}
