using System.Windows.Media;
using NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
  /// <summary>
  /// Observable acquisition-area annotation with labels, fill colour and display state; each setter
  /// raises PropertyChanged only when the value really changes.
  /// </summary>
  public class AcquisitionAreaAnnotation : AnnotationBase, IAcquisitionAreaDisplayState
  {
    #region Constructors and Destructors

    public AcquisitionAreaAnnotation()
    {
    }

    #endregion

    #region Properties and Indexers

    /// <summary>
    /// Gets or sets the Label.
    /// </summary>
    public string Label
    {
      get { return this.label; }
      set
      {
        // Equal values return early, so bindings are not notified for assignments that change
        // nothing.
        if (this.label == value)
        {
          return;
        }

        label = value;
        this.RaisePropertyChanged("Label");
      }
    }

    /// <summary>
    /// Gets or sets the ShortLabel.
    /// </summary>
    public string ShortLabel
    {
      get { return this.shortLabel; }
      set
      {
        if (this.shortLabel == value)
        {
          return;
        }

        shortLabel = value;
        this.RaisePropertyChanged("ShortLabel");
      }
    }

    /// <summary>
    /// Gets or sets the fill background color.
    /// </summary>
    /// <value>Color value; default is semi-transparent magenta.</value>
    public Color BackgroundColor
    {
      get { return this.backgroundColor; }
      set
      {
        if (this.backgroundColor == value)
        {
          return;
        }

        this.backgroundColor = value;
        this.RaisePropertyChanged("BackgroundColor");
      }
    }
    #endregion

    #region Variables

    /// <summary>
    /// Alpha 128 of 255 makes the default fill about half transparent.
    /// </summary>
    private Color backgroundColor = Color.FromArgb(128, 255, 0, 255);

    private string label;

    private string shortLabel;

    #endregion

    #region IAcquisitionAreaDisplayState Members

    /// <summary>
    /// Current acquisition frame display state.
    /// </summary>
    private AcquisitionAreaDisplayStates displayState;

    /// <summary>
    /// Gets or sets the current acquisition display state.
    /// </summary>
    public AcquisitionAreaDisplayStates DisplayState
    {
      get { return this.displayState; }
      set
      {
        // Setting the same state again raises no notification.
        if (this.displayState == value)
        {
          return;
        }

        this.displayState = value;
        this.RaisePropertyChanged("DisplayState");
      }
    }
    #endregion
  }
}
