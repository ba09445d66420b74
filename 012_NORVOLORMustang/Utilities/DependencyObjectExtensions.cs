/*
 * Climbs from an element one parent at a time, using the visual parent where there is one and the
 * logical parent otherwise, until it reaches an ancestor of the wanted type or runs out of
 * parents.
 */
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Utilities
{
    /// <summary>
    /// Walks of the visual and logical trees.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>The nearest ancestor of type T, or null.</summary>
        public static T FindParent<T>(this DependencyObject child)
            where T : DependencyObject
        {
            // The search starts at the parent, so the child itself never matches, even when it is
            // of type T.
            var parent = GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = GetParent(parent);
            }
            return parent as T;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }
            // VisualTreeHelper.GetParent throws for anything that is not a Visual or Visual3D, so
            // other objects go straight to the logical tree. A null visual parent falls back to
            // the logical tree as well.
            var parent = child is Visual || child is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(child) : null;
            return parent ?? LogicalTreeHelper.GetParent(child);
        }
    }
}
