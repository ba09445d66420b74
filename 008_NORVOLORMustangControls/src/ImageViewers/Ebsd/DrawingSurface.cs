using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Ebsd
{
    /// <summary>
    /// The surface over an EBSD pattern that its overlays are placed on; its Transform (image
    /// units to pixels) is inherited from the viewer and passed on to them.
    /// </summary>
    public class DrawingSurface : Canvas
    {
        public static readonly DependencyProperty TransformProperty = ImageViewer.TransformProperty.AddOwner(
            typeof(DrawingSurface), new FrameworkPropertyMetadata(Transform.Identity, FrameworkPropertyMetadataOptions.Inherits));
    }
}
