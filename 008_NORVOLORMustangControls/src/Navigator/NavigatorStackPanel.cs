/*
 * A stack panel that returns no layout clip when ClipToBounds is off, so children reaching past
 * their layout slot are drawn in full.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls.Navigator
{
    internal class NavigatorStackPanel : StackPanel
    {
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            if (!this.ClipToBounds)
            {
                return null;
            }
            return base.GetLayoutClip(layoutSlotSize);
        }
    }
}
