namespace NORVOLOR.Mustang.Controls.Spectrum.LabelLayout {
  using NORVOLOR.Mustang.Data.Ed.Spectrum;
  using System.Windows;

  /// <summary>
  /// Encapsulates layout information about a peak label.
  /// </summary>
  public sealed class LabelLayoutInfo {
    #region Constructors and Destructor (1)

    /// <summary>
    /// Creates a new instance of the <see cref="LabelLayoutInfo"/> class.
    /// </summary>
    public LabelLayoutInfo(UIElement element, Point anchorPoint, 
      Vector labelOffset, Rect layoutRect) {
      Element = element;
      AnchorPoint = anchorPoint;
      LabelOffset = labelOffset;
      LayoutRect = layoutRect;
    }

    #endregion Constructors 

    #region Properties (5)

    /// <summary>
    /// Gets the UIElement holding the label.
    /// </summary>
    public UIElement Element { get; private set; }

    /// <summary>
    /// Gets the anchor point corresponding to the peak.
    /// </summary>
    public Point AnchorPoint { get; private set; }

    /// <summary>
    /// Gets the offset of the label from the anchor point.
    /// </summary>
    public Vector LabelOffset { get; private set; }

    /// <summary>
    /// Gets or sets the rectangle enclosing the label.
    /// </summary>
    public Rect LayoutRect { get; set; }

    /// <summary>
    /// Gets or sets whether the label is hidden.
    /// </summary>
    public bool Hidden { get; set; }

    /// <summary>
    /// The peak label corresponding to the element. This information is derived from
    /// the DataContext property of the Element.
    /// </summary>
    public PeakLabel PeakLabel {
      // The label is only known through the element's DataContext; any other element or context
      // gives null.
      get {
        if (Element == null)
          return null;
        var element = Element as FrameworkElement;
        if (element == null)
          return null;
        return element.DataContext as PeakLabel;
      }
    }
    #endregion Properties
  }
}
