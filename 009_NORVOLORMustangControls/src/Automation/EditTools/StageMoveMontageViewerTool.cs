/*
 * A double-click selects only the field under the pointer and then asks the montage viewer to move
 * the stage. Single clicks are ignored, and wheel zoom comes from the base class.
 */
using System.Windows.Input;


namespace NORVOLOR.Mustang.Controls.Automation.EditTools
{
    public class StageMoveMontageViewerTool : ZoomableTool
    {
        public override Cursor GetCursor()
        {
            return Cursors.Cross;
        }

        public override void OnMouseDown(IAutomationViewer sender, MouseButtonEventArgs e)
        {
            MontageViewer montage = (MontageViewer)sender;

            if (e.ClickCount == 2)
            {
                var mp = e.GetPosition(montage);
                montage.SelectOnlyAt(mp);
                montage.MoveStageRequested();
                base.OnMouseDown(sender, e);
            }
        }
    }
}
