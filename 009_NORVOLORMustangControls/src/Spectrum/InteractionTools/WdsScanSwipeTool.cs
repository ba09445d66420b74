/*
 * Swipe tool bound to its own new WdsScanSelectionStrategy instance.
 */
namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools
{
    public sealed class WdsScanSwipeTool : SwipeSelectionTool
    {
        public WdsScanSwipeTool()
            : base(new WdsScanSelectionStrategy())
        {
        }
    }
}
