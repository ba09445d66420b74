/*
 * Pan tool that gives user annotations priority: a press over a selectable annotation selects it,
 * otherwise all annotations are unselected and panning starts, and the cursor becomes a hand over
 * selectable annotations.
 */
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
  public class SelectingPanTool : NORVOLOR.Mustang.Controls.ImageViewers.EditorTools.PanTool
  {
    #region Constructors and Destructors

    public SelectingPanTool()
    {
    }

    #endregion

    #region Properties and Indexers

    public MicroscopeImageViewerBase ImageViewer
    {
      // Null when the viewer is not a microscope viewer; MouseDown then does nothing, not even
      // pan.
      get { return base.ImageViewer as MicroscopeImageViewerBase; }
    }

    #endregion

    #region Methods

    public override void MouseDown(MouseButtonEventArgs e)
    {
      if (ImageViewer != null)
      {
        if (ImageViewer.CanSelectUserAnnotation(e.GetPosition(ImageViewer)))
          ImageViewer.SelectUserAnnotation(e.GetPosition(ImageViewer));
        else
        {
          ImageViewer.UnselectAllAnnotations();
          base.MouseDown(e);
        }
      }
    }

    public override void OnQueryCursor(QueryCursorEventArgs e)
    {
      if (ImageViewer != null && ImageViewer.CanSelectUserAnnotation(e.GetPosition(ImageViewer)))
      {
        e.Cursor = Controls.Cursors.Hand;
        // Marking the event handled keeps the base pan cursor from replacing the hand.
        e.Handled = true;
      }
      else
        base.OnQueryCursor(e);
    }

    #endregion
  }
}
