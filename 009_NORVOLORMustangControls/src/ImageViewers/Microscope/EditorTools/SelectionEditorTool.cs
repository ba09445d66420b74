using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
  /// <summary>
  /// Editor tool that hands region selection to an ISelectionStrategy and shows the strategy's
  /// cursor, or the "No" cursor while selection is disabled.
  /// </summary>
  public class SelectionEditorTool : MicroscopeImageEditorTool
  {
    #region Constructors and Destructors

    public SelectionEditorTool(ISelectionStrategy strategy)
    {
      // The strategy is required: later members call it without a null check.
      if (strategy == null)
      {
        throw new ArgumentNullException("strategy", "strategy is null.");
      }

      this.selectionStrategy = strategy;
      // The strategy gets a back-reference to this tool before the event is hooked, so it can
      // reach the tool from the first change.
      this.selectionStrategy.SetSelectionTool(this);

      // The cursor follows the strategy's enabled state whenever that state changes.
      this.SelectionStrategy.IsSelectionEnabledChanged += (sender, ea) =>
        {
          this.UpdateCursor();
        };

    }

    #endregion

    #region Methods

    /// <summary>
    /// Updates the cursor based on whether selection is enabled.
    /// </summary>
    private void UpdateCursor()
    {
      if (this.SelectionStrategy == null || !this.SelectionStrategy.IsSelectionEnabled)
      {
        this.Cursor = NORVOLOR.Mustang.Controls.Cursors.No;
      }
      else
      {
        this.Cursor = this.SelectionCursor;
      }
    }

    /// <summary>
    /// Creates cursor mode overlay.
    /// </summary>
    /// <returns></returns>
    protected virtual BitmapImage CreateCursorModeOverlay()
    {
      return null;
    }

    /// <summary>
    /// This method calculates the bounding box of the image.
    /// </summary>
    /// <returns></returns>
    protected virtual Rect CalculateImageBoundingBox()
    {
      // Without a display image or image data there is no bounding box, and callers treat
      // Rect.Empty as "outside".
      if (ImageViewer?.DisplayImage == null || ImageViewer.DisplayImage.ImageData == null)
      {
        return Rect.Empty;
      }

      Rect rec;
      var imageData = ImageViewer.DisplayImage.ImageData;
      var pixelSize = imageData.PixelSize;
      
      // With no pixel size the box is normalised to width 1 at the origin with the height scaled
      // by the aspect ratio, e.g. 1024x768 gives (0, 0, 1, 0.75).
      if (pixelSize == 0.0)
      {
        rec = new Rect(0, 0, 1, (double)imageData.ImageHeight / (double)imageData.ImageWidth);

      }
      else
      {
        // Calibrated images use physical extent from the offset, e.g. 1000 px at 0.002 per pixel
        // spans 2.0 units.
        rec = new Rect(imageData.Offset.X, imageData.Offset.Y, imageData.ImageWidth * pixelSize, imageData.ImageHeight * pixelSize);
      }
      return rec;
    }

    /// <summary>
    /// Checks if the given point is actually within the image.
    /// </summary>
    /// <param name="point">Microscope image coordinate.</param>
    /// <returns>True if point is within the image.</returns>
    protected virtual bool IsPointWithinImageRegion(Point point)
    {
      // Unlike CalculateImageBoundingBox, this dereferences ImageViewer without a null check.
      if (ImageViewer.DisplayImage == null ||
          ImageViewer.DisplayImage.ImageData == null)
      {
        return false;
      }

      var bounds = CalculateImageBoundingBox();
      if(bounds.IsEmpty)
      {
        return false;
      }

      return bounds.Contains(point);
    }

    /// <summary>
    /// Creates the selection cursor to be used.
    /// </summary>
    /// <returns>Selection cursor to be used.</returns>
    protected virtual System.Windows.Input.Cursor CreateSelectionCursor()
    {
      // Built once and cached by SelectionCursor, so overlay or strategy changes after first use
      // do not reach the cursor.
      return this.SelectionStrategy.GetCursor(this.GetCursorModeOverlay());
    }

    #endregion

    #region Variables

    private readonly ISelectionStrategy selectionStrategy;
    #endregion

    #region Properties and Indexers

    /// <summary>
    /// Overlay bitmap image used when selection only mode is on to identify that the cursor is a different
    /// color/size.
    /// </summary>
    private BitmapImage cursorModeOverlay;

    /// <summary>
    /// Returns the cursor mode overlay bitmap image.
    /// </summary>
    /// <returns>Bitmap image of cursor mode overlay.</returns>
    private BitmapImage GetCursorModeOverlay()
    {
      // The overlay is created lazily; a null result is recreated on every call.
      if (this.cursorModeOverlay == null)
      {
        this.cursorModeOverlay = this.CreateCursorModeOverlay();
      }

      return this.cursorModeOverlay;
    }

    /// <summary>
    /// Cursor used for current selection mode.
    /// </summary>
    private Cursor selectionCursor;

    /// <summary>
    /// Gets the SelectionCursor member.
    /// </summary>
    protected virtual Cursor SelectionCursor
    {
      get
      {
        if (this.selectionCursor == null)
        {
          this.selectionCursor = this.CreateSelectionCursor();
        }

        return this.selectionCursor;
      }
    }

    public RegionBase SelectedRegion
    {
      get { return (RegionBase)GetValue(SelectedRegionProperty); }
      set { SetValue(SelectedRegionProperty, value); }
    }

    // Using a DependencyProperty as the backing store for Region.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty SelectedRegionProperty =
        DependencyProperty.Register("SelectedRegion", typeof(RegionBase), typeof(SelectionEditorTool), new PropertyMetadata(null, OnSelectedRegionChanged));

    private static void OnSelectedRegionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((SelectionEditorTool)d).OnSelectedRegionChanged(e);
    }

    /// <summary>
    /// Forwards both old and new region to the strategy; a value that is not a RegionBase arrives
    /// as null.
    /// </summary>
    protected virtual void OnSelectedRegionChanged(DependencyPropertyChangedEventArgs e)
    {
      if (this.SelectionStrategy == null)
      {
        return;
      }

      this.SelectionStrategy.OnSelectedRegionChanged(
                e.OldValue as RegionBase, e.NewValue as RegionBase);
    }

    /// <summary>
    /// Initializes the editor tool.
    /// </summary>
    public override void Load()
    {
      // Clearing the region on load and unload raises the change callback, so the strategy sees
      // the selection dropped.
      this.SelectedRegion = null;
      base.Load();
    }

    /// <summary>
    /// Cleans the editor tool when unloading.
    /// </summary>
    public override void Unload()
    {
      this.SelectedRegion = null;
      base.Unload();
    }

    /// <summary>
    /// Notifies the selection strategy that the selection is complete.
    /// </summary>
    protected virtual void OnSelectionComplete()
    {
      if (this.SelectionStrategy == null)
      {
        return;
      }

      this.SelectionStrategy.OnSelectionComplete();
    }

    public ISelectionStrategy SelectionStrategy
    {
      get { return this.selectionStrategy; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Subscribes to events.
    /// </summary>
    /// <param name="newValue">The new imageViewer.</param>
    protected override void SubscribeToViewerEvents(MicroscopeImageViewerBase newValue)
    {
      // The base subscription runs first, then the strategy hooks the same viewer, and the cursor
      // is refreshed for the new viewer.
      base.SubscribeToViewerEvents(newValue);
      this.SelectionStrategy.SubscribeToViewerEvents(newValue);
      this.UpdateCursor();
    }

    /// <summary>
    /// Unsubscribes from expiring viewer’s events.
    /// </summary>
    /// <param name="oldValue">The old imageViewer.</param>
    protected override void UnsubscribeFromViewerEvents(MicroscopeImageViewerBase oldValue)
    {
      base.UnsubscribeFromViewerEvents(oldValue);
      this.SelectionStrategy.UnsubscribeFromViewerEvents(oldValue);
    }

    /// <summary>
    /// Releases the mouse capture and clears any selected region.
    /// </summary>
    protected override void CancelDragging()
    {
      // Cancelling drops the capture and the region, which the strategy hears through the change
      // callback.
      this.ImageViewer.ReleaseMouseCapture();
      this.SelectedRegion = null;
    }

    /// <summary>
    /// Clears the selection; does nothing by default.
    /// </summary>
    public virtual void Clear()
    {
    }

    #endregion
  }

}
