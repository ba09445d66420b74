using System.Windows;
using System.Windows.Media;
using NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
  /// <summary>
  /// Observable marker for a beam position with its own fill colour.
  /// </summary>
  public class BeamPositionAnnotation : AnnotationBase
  {
    #region Constructors and Destructors

    public BeamPositionAnnotation()
    {
    }

    #endregion

    #region Properties and Indexers

    /// <summary>
    /// Beam position for the marker.
    /// </summary>
    private Point position;

    /// <summary>
    /// Gets or sets the beam position of the marker. Observable.
    /// </summary>
    public Point Position
    {
      get { return this.position; }
      set
      {
        // Point equality compares X and Y, so only a real move raises PropertyChanged.
        if (this.position == value)
        {
          return;
        }

        position = value;
        this.RaisePropertyChanged("Position");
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
    /// Same half-transparent default as the acquisition-area fill.
    /// </summary>
    private Color backgroundColor = Color.FromArgb(128, 255, 0, 255);

    #endregion
  }
}
