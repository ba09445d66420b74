/*
 * Base control for layers drawn inside an ImageViewer. It takes the viewer's Origin, Baseline and
 * Transform properties through AddOwner with the Inherits flag, so a layer below a viewer in the
 * tree can pick up values set higher up. A change to any of the three calls the virtual
 * OnTransformChanged, which subclasses override. FindParentImageViewer walks up the visual tree to
 * the nearest ImageViewer ancestor.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers
{
    public class Layer : System.Windows.Controls.Control
    {
        /// <summary>
        /// Finds the parent ImageViewer attached to the layer.
        /// </summary>
        /// <returns></returns>
        protected ImageViewer FindParentImageViewer()
        {
            // Checks one parent at a time and returns null when no ancestor is an ImageViewer, for
            // example when the layer is not yet in a visual tree.
            System.Windows.DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(this);
            while (parent != null)
            {
                ImageViewer imageBox = parent as ImageViewer;
                if (imageBox != null)
                {
                    return imageBox;
                }
                else
                {
                    parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                }
            }
            return null;
        }

        /// <summary>
        /// These defaults apply only when no ancestor supplies a value: origin (0,0), baseline 1
        /// and the identity transform. AffectsRender makes WPF re-render the layer on each change.
        /// </summary>
        public static readonly DependencyProperty OriginProperty =
            ImageViewer.OriginProperty.AddOwner(
                typeof(Layer),
                new FrameworkPropertyMetadata(
                    new Point(),
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits,
                    OnTransformChanged));

        public static readonly DependencyProperty BaselineProperty =
            ImageViewer.BaselineProperty.AddOwner(
                typeof(Layer),
                new FrameworkPropertyMetadata(
                    1d,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits,
                    OnTransformChanged));

        public static readonly DependencyProperty TransformProperty =
            ImageViewer.TransformProperty.AddOwner(
                typeof(Layer),
                new FrameworkPropertyMetadata(
                    System.Windows.Media.Transform.Identity,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits,
                    OnTransformChanged));


        /// <summary>
        /// Called when [transform changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnTransformChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The static callback is shared by all three properties and forwards to the instance
            // method.
            Layer layer = sender as Layer;
            if (layer != null)
            {
                layer.OnTransformChanged();
            }
        }

        /// <summary>
        /// Empty here, so a change does nothing unless a subclass overrides it. It also runs when
        /// the new value is inherited from an ancestor.
        /// </summary>
        public virtual void OnTransformChanged()
        {
        }
    }
}
