/*
 * Turns a chord list, a set of one-pixel-high horizontal runs, into a flattened path geometry in
 * normalised coordinates by outlining the runs in pixel space, scaling by the list's pixel size
 * and then shifting by its offset. Geometry for a frozen chord list is built once, cached and
 * handed out as clones; for an unfrozen list it is rebuilt on every call. Assigning a new
 * ChordList clears the cache.
 */
using System.Windows.Media;
using NORVOLOR.Mustang.Data;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
  public class ChordListAnnotation : AcquisitionAreaAnnotation
  {
    #region Constructors and Destructors

    public ChordListAnnotation()
    {
    }

    #endregion

    #region Static Methods

    /// <summary>
    /// The pixel outline is built first, the pixel-to-normalised transform is attached, and the
    /// result is frozen before being flattened into line segments.
    /// </summary>
    private static PathGeometry GeneratePathGeometry(ChordList chordList)
    {
      var geometry = CreateChordsGeometryPixels(chordList);
      geometry.Transform = GetPixelsToNormalisedTransform(chordList);
      geometry.Freeze();

      return geometry.GetFlattenedPathGeometry();
    }

    /// <summary>
    /// Scale is applied before translate; with pixel size 0.5 and offset (10, 20), pixel point (4,
    /// 2) becomes (2, 1) and then (12, 21).
    /// </summary>
    protected static TransformGroup GetPixelsToNormalisedTransform(ChordList chordList)
    {
      var pixelSize = chordList.PixelSize;
      var offset = chordList.Offset;
      var scale = new ScaleTransform(pixelSize, pixelSize);
      scale.Freeze();

      var move = new TranslateTransform(offset.X, offset.Y);
      move.Freeze();

      var transformGroup = new TransformGroup
      {
        Children = { scale, move }
      };
      transformGroup.Freeze();
      return transformGroup;
    }

    protected static Geometry CreateChordsGeometryPixels(ChordList chordList)
    {
      var collectiveGeometry = new GeometryGroup();
      foreach (var chord in chordList)
      {
        // Each chord becomes a rectangle one pixel high; a chord with X 3, Y 7 and Length 5 covers
        // x 3 to 8 and y 7 to 8.
        var geometry = new RectangleGeometry(new System.Windows.Rect(chord.X, chord.Y, chord.Length, 1));
        geometry.Freeze();
        collectiveGeometry.Children.Add(geometry);
      }

      collectiveGeometry.Freeze();
      // Outlining joins all the chord rectangles into one path geometry.
      return collectiveGeometry.GetOutlinedPathGeometry();
    }

    #endregion

    #region Properties and Indexers

    /// <summary>
    /// Chord list set for this annotation.
    /// </summary>
    private ChordList chordList;

    /// <summary>
    /// Gets or sets the ChordList member in pixels. 
    /// </summary>
    public ChordList ChordList
    {
      get { return this.chordList; }
      set
      {
        if (this.chordList == value)
        {
          return;
        }

        this.chordList = value;
        // Dropping the cache makes the next GeneratePathGeometry call rebuild from the new list.
        this.cachedGeometry = null;
        this.RaisePropertyChanged("ChordList");
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Creates a Path Geometry from the annotation's ChordList.
    /// </summary>
    /// <returns>The generated Path Geometry.</returns>
    public virtual PathGeometry GeneratePathGeometry()
    {
      // An unfrozen list may still change, so its geometry is rebuilt on each call.
      if(!this.chordList.IsFrozen)
      {
        return GeneratePathGeometry(this.chordList);
      }
      else
      {
        if (this.cachedGeometry == null)
        {
          this.cachedGeometry = GeneratePathGeometry(this.chordList);
        }
        // A clone is returned so callers cannot alter the cached geometry.
        return this.cachedGeometry.Clone();
      }
    }

    /// <summary>
    /// Filled only for frozen chord lists and reset whenever ChordList is assigned.
    /// </summary>
    PathGeometry cachedGeometry = null;

    #endregion
  }
}
