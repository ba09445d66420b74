/*
 * Creates a text annotation by press, drag and release: MouseDown adds a new TextAnnotation with
 * default settings at the pressed point and captures the mouse, MouseMove stretches its arrow
 * while Dragging is set, and MouseUp releases capture, selects the annotation at the release point
 * and reports the annotation as finished.
 */
using System.Windows;
using System.Windows.Input;
using NORVOLOR.Mustang.Controls.ImageViewers.Microscope;
using NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
  public class TextEditorTool : AnnotationTool
  {
    #region Constructors and Destructors

    public TextEditorTool()
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// The cursor shows the text cursor only while annotations may be added, and the "no" cursor
    /// otherwise.
    /// </summary>
    protected override void UpdateCursor()
    {
      if (this.CanAddAnnotations)
      {
        this.Cursor = NORVOLOR.Mustang.Controls.Cursors.Text;
      }
      else
      {
        this.Cursor = NORVOLOR.Mustang.Controls.Cursors.No;
      }
    }
    #endregion

    #region Variables

    /// <summary>
    /// Holds the current annotation.
    /// </summary>
    private TextAnnotation textAnnotation;

    /// <summary>
    /// Point of first click.
    /// </summary>
    private Point startPosition;

    /// <summary>
    /// Point of second click.
    /// </summary>
    private Point endPosition;

    #endregion

    #region Methods

    /// <summary>
    /// Processes mouse move.
    /// </summary>
    /// <param name="e">Mouse event args.</param>
    public override void MouseMove(MouseEventArgs e)
    {
      // Moves are ignored unless a drag was started by MouseDown.
      if (!this.Dragging)
      {
        return;
      }

      if (this.ImageViewer == null)
      {
        return;
      }

      // While the viewer is fixed the arrow is not updated.
      if (NORVOLOR.Mustang.Controls.ImageViewers.ImageViewer.GetFixed(this.ImageViewer))
      {
        return;
      }

      this.endPosition = this.GetTransformedPosition(e.GetPosition(this.EditorVisual));
      // The arrow is stored relative to the start; start (10, 10) and end (25, 4) give Arrow (15,
      // -6).
      this.textAnnotation.Arrow = (Point)(this.endPosition - this.startPosition);
    }

    /// <summary>
    /// Processes mouse up.
    /// </summary>
    /// <param name="e">Mouse event args.</param>
    public override void MouseUp(MouseButtonEventArgs e)
    {
      // MouseUp does not check Dragging, so these steps also run when MouseDown added nothing.
      this.ImageViewer.ReleaseMouseCapture();
      this.Dragging = false;

      // Select the current annotation
      Point p = e.GetPosition(this.ImageViewer);
      // Selection works in viewer coordinates, not the transformed coordinates stored in the
      // annotation.
      p.Offset(1, 1);
      this.ImageViewer.SelectUserAnnotation(p);

      this.OnAnnotationFinished();
    }

    /// <summary>
    /// Processes mouse down.
    /// </summary>
    /// <param name="e">Mouse event args.</param>
    public override void MouseDown(MouseButtonEventArgs e)
    {
      // When adding is not allowed, nothing is created, the mouse is not captured and Dragging
      // stays false.
      if (!this.CanAddAnnotations)
      {
        return;
      }

      this.textAnnotation = new TextAnnotation();
      this.startPosition = this.GetTransformedPosition(e.GetPosition(this.EditorVisual));
      // End equals start, so the first arrow is a zero vector.
      this.endPosition = this.startPosition;

      // Create the current annotation
      this.textAnnotation = new TextAnnotation();
      this.textAnnotation.LineWidth = MicroscopeImageViewerSettings.Default.LineWidth;
      this.textAnnotation.LineColor = MicroscopeImageViewerSettings.Default.LineColor;
      this.textAnnotation.FontColor = MicroscopeImageViewerSettings.Default.FontColor;
      this.textAnnotation.FontSize = MicroscopeImageViewerSettings.Default.FontSize;
      this.textAnnotation.Position = this.startPosition;
      this.textAnnotation.Arrow = (Point)(this.endPosition - this.startPosition);
      this.textAnnotation.FirstCreated = true;

      // Add the current annotation
      using (this.ImageViewer.DisplayImage.UserAnnotations.WriteLock)
      {
        // The write lock is held only for the Add and is released when the using block ends.
        this.ImageViewer.DisplayImage.UserAnnotations.Add(this.textAnnotation);
      }

      // Capturing the mouse lets moves and the release outside the viewer still reach this tool.
      this.ImageViewer.CaptureMouse();
      this.Annotation = this.textAnnotation;
      // Setting Dragging last enables MouseMove to update the arrow of the annotation just added.
      this.Dragging = true;
    }

    #endregion
  }
}
