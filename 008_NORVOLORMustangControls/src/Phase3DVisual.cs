// Stand-in for the phase's 3D crystal renderer of the phase viewer, which is not in the first
// commit: a renderer is not rebuilt here. It takes the space the viewer gives it and shows the
// navigation hint; it draws no crystal.
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// The 3D view of a phase inside the phase viewer's trackball (a plain stand-in: see the file's
    /// header).
    /// </summary>
    public class Phase3DVisual : FrameworkElement
    {
        /// <summary>Initializes the view with its mouse-over hint.</summary>
        public Phase3DVisual()
        {
            ToolTip = Properties.Resources.Phase3DVisualMouseOverHint;
        }

        /// <summary>Fills the view with a transparent background, so it takes the mouse.</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
        }
    }
}
