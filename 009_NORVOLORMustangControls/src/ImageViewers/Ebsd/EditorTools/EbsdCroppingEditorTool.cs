/*
 * Lets the user drag and resize a cropping rectangle over an EBSD image. The region is stored
 * normalized, with X, Y, Width and Height all divided by the image rectangle's width. As a result
 * X+Width may reach 1.0 and Y+Height may reach the height-to-width ratio. While the mouse hovers,
 * MouseMove hit-tests the region to pick a manipulation mode and cursor. After MouseDown starts a
 * drag, each mouse delta is converted to normalized units and passed to ChangePosition.
 * ChangePosition checks the limits and the ValidateCroppingRegion event before storing the new
 * rectangle and raising NormalizedCroppingRegionChanged. Any property change redraws a dashed
 * outline on an adorner layer, which exists only for an unlocked EbsdImageViewer.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using NORVOLOR.Mustang.Controls.ImageViewers.EditorTools;
using NORVOLOR.Mustang.ReactiveExtensions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Ebsd.EditorTools
{
    public class EbsdCroppingEditorTool : EditorTool
    {
        #region Private Types
        /// <summary>
        /// Names the part of the region under the cursor: outside, inside (move), or one of eight
        /// edges and corners named by compass direction, with N at the top.
        /// </summary>
        private enum ManipulationMode
        {
            Outside,
            Inside,
            EdgeN,
            EdgeNE,
            EdgeE,
            EdgeSE,
            EdgeS,
            EdgeSW,
            EdgeW,
            EdgeNW
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// All five properties share OnChanged, so changing any of them redraws the outline. The
        /// default region starts at 0.1, 0.1 and is 0.8 wide by 0.1 high, in width units.
        /// </summary>
        public static readonly DependencyProperty NormalizedCroppingRegionProperty =
      DependencyProperty.Register(
          "NormalizedCroppingRegion", typeof(Rect), typeof(EbsdCroppingEditorTool),
          new FrameworkPropertyMetadata(new Rect(0.1, 0.1, 0.8, 0.1), OnChanged));

        /// <summary>
        /// The min and max limits are enforced only in ChangePosition during drags; setting
        /// NormalizedCroppingRegion directly is not clamped.
        /// </summary>
        public static readonly DependencyProperty NormalizedCroppingRegionMinWidthProperty =
            DependencyProperty.Register(
                "NormalizedCroppingRegionMinWidth", typeof(double), typeof(EbsdCroppingEditorTool),
                new FrameworkPropertyMetadata(0.05, OnChanged));

        public static readonly DependencyProperty NormalizedCroppingRegionMinHeightProperty =
            DependencyProperty.Register(
                "NormalizedCroppingRegionMinHeight", typeof(double), typeof(EbsdCroppingEditorTool),
                new FrameworkPropertyMetadata(0.05, OnChanged));

        public static readonly DependencyProperty NormalizedCroppingRegionMaxWidthProperty =
            DependencyProperty.Register(
                "NormalizedCroppingRegionMaxWidth", typeof(double), typeof(EbsdCroppingEditorTool),
                new FrameworkPropertyMetadata(1.0, OnChanged));

        public static readonly DependencyProperty NormalizedCroppingRegionMaxHeightProperty =
            DependencyProperty.Register(
                "NormalizedCroppingRegionMaxHeight", typeof(double), typeof(EbsdCroppingEditorTool),
                new FrameworkPropertyMetadata(1.0, OnChanged));
    #endregion

    #region Public Properties
    public Rect NormalizedCroppingRegion 
    {
      get => (Rect)GetValue(NormalizedCroppingRegionProperty);
      set => SetValue(NormalizedCroppingRegionProperty, value);
    }

    public double NormalizedCroppingRegionMinWidth
    {
      get => (double)GetValue(NormalizedCroppingRegionMinWidthProperty);
      set => SetValue(NormalizedCroppingRegionMinWidthProperty, value);
    }

    public double NormalizedCroppingRegionMinHeight
    {
      get => (double)GetValue(NormalizedCroppingRegionMinHeightProperty);
      set => SetValue(NormalizedCroppingRegionMinHeightProperty, value);
    }

    public double NormalizedCroppingRegionMaxWidth
    {
      get => (double)GetValue(NormalizedCroppingRegionMaxWidthProperty);
      set => SetValue(NormalizedCroppingRegionMaxWidthProperty, value);
    }

    public double NormalizedCroppingRegionMaxHeight
    {
      get => (double)GetValue(NormalizedCroppingRegionMaxHeightProperty);
      set => SetValue(NormalizedCroppingRegionMaxHeightProperty, value);
    }
    #endregion

    #region Private
    private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs ea)
    {
      if (d is EbsdCroppingEditorTool editorTool)
      {
        editorTool.UpdateAdornerLayer();
      }
    }
    #endregion
    #region EEbsdEditorEventHandler
    public event EventHandler NormalizedCroppingRegionChanged;
    private void NotifyNormalizedCroppingRegionChanged()
    {
      NormalizedCroppingRegionChanged?.Invoke(this, EventArgs.Empty);
    }
    #endregion
    #region EValidateCroppingRegion

    public event EventHandler<ValidateRegionEventArgs> ValidateCroppingRegion;

    /// <summary>
    /// Passes the proposed region to every handler through one shared args object and returns its
    /// final IsValid; with no subscribers every region passes.
    /// </summary>
    private bool NotifyValidateCroppingRegion(Rect newNormalizedCroppingRegion)
    {
      if (ValidateCroppingRegion != null)
      {
        var e = new ValidateRegionEventArgs(newNormalizedCroppingRegion);

        ValidateCroppingRegion(this, e);

        return e.IsValid;
      }

      return true;
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Shift held during a drag is passed to ChangePosition as keepAspectRatio.
    /// </summary>
    private static bool ShiftKeyIsDown()
    {
      return Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
    }

    /// <summary>
    /// Visuals are cleared before the viewer and image checks, so a missing image leaves an empty
    /// overlay rather than a stale one. All four components are scaled by the image width. For an
    /// image rect of (10,20,400,300), the default region maps to (50,60,320,40).
    /// </summary>
    private void UpdateAdornerLayer()
    {
      if (adornerLayerControl == null)
      {
        return;
      }

      adornerLayerControl.ClearVisuals();

      if (EditorVisual == null || ebsdImageViewer == null || ebsdImageViewer.EbsdImage == null)
      {
        return;
      }

      // Create dashed red pen
      var dashedPen = new Pen(new SolidColorBrush(Colors.Red), 1.0);
      // WPF measures dash lengths in multiples of the pen thickness, so this draws 4 units on and
      // 2 off.
      dashedPen.DashStyle = new DashStyle(new double[] { 4, 2 }, 0);
      dashedPen.DashCap = PenLineCap.Flat;

      Pen cropRectPen = dashedPen;
      Geometry cropRect = new RectangleGeometry(new Rect(imageViewerRectangle.X + (NormalizedCroppingRegion.X * imageViewerRectangle.Width), imageViewerRectangle.Y + (NormalizedCroppingRegion.Y * imageViewerRectangle.Width), NormalizedCroppingRegion.Width * imageViewerRectangle.Width, NormalizedCroppingRegion.Height * imageViewerRectangle.Width));
      adornerLayerControl.DrawGeometry(null, cropRectPen, cropRect, string.Empty);
    }

    /// <summary>
    /// Rect is a struct, so Inflate changes only this copy. Growing by the padding decides inside
    /// versus outside. Shrinking by twice the padding leaves the original reduced by the padding,
    /// so points within that band count as edges, with corners tested first. Example: rect
    /// (100,100,200,100) with padding 5 has inner right 295 and bottom 195, so (302,203) is EdgeSE.
    /// </summary>
    private static ManipulationMode GetPossibleManipulationMode(Rect rectangle, Point mouseLocation, Size padding)
    {
      rectangle.Inflate(padding);

      if (rectangle.Contains(mouseLocation))
      {
        rectangle.Inflate(-padding.Width * 2.0, -padding.Height * 2.0);

        if (mouseLocation.X > rectangle.Right && mouseLocation.Y > rectangle.Bottom)
        {
          return ManipulationMode.EdgeSE;
        }

        if (mouseLocation.X > rectangle.Right && mouseLocation.Y < rectangle.Top)
        {
          return ManipulationMode.EdgeNE;
        }

        if (mouseLocation.X < rectangle.Left && mouseLocation.Y > rectangle.Bottom)
        {
          return ManipulationMode.EdgeSW;
        }

        if (mouseLocation.X < rectangle.Left && mouseLocation.Y < rectangle.Top)
        {
          return ManipulationMode.EdgeNW;
        }

        if (mouseLocation.X > rectangle.Right)
        {
          return ManipulationMode.EdgeE;
        }

        if (mouseLocation.X < rectangle.Left)
        {
          return ManipulationMode.EdgeW;
        }

        if (mouseLocation.Y > rectangle.Bottom)
        {
          return ManipulationMode.EdgeS;
        }

        if (mouseLocation.Y < rectangle.Top)
        {
          return ManipulationMode.EdgeN;
        }

        return ManipulationMode.Inside;
      }

      return ManipulationMode.Outside;
    }

    /// <summary>
    /// Maps opposite edges and corners to the same resize cursor, and Outside to the arrow.
    /// </summary>
    private static Cursor GetManipulationModeCursor(ManipulationMode manipulationMode)
    {
      switch (manipulationMode)
      {
        case ManipulationMode.EdgeN:
        case ManipulationMode.EdgeS:
          return Cursors.SizeNS;

        case ManipulationMode.EdgeE:
        case ManipulationMode.EdgeW:
          return Cursors.SizeWE;

        case ManipulationMode.EdgeNE:
        case ManipulationMode.EdgeSW:
          return Cursors.SizeNESW;

        case ManipulationMode.EdgeSE:
        case ManipulationMode.EdgeNW:
          return Cursors.SizeNWSE;

        case ManipulationMode.Inside:
          return Cursors.SizeAll;

        default:
          return Cursors.Arrow;
      }
    }

    /// <summary>
    /// Applies a normalized delta to a copy of the region, and the edge or corner being dragged
    /// moves while the opposite side stays put. With keepAspectRatio, width and height change by
    /// the same amount, so their difference is kept. On rejection the region is left unchanged and
    /// false is returned.
    /// </summary>
    private bool ChangePosition(ManipulationMode manipulationMode, bool keepAspectRatio, Point mouseDelta)
    {
      var currentBounds = NormalizedCroppingRegion;
      var newHeight = currentBounds.Height;
      var newWidth = currentBounds.Width;
      var newX = currentBounds.X;
      var newY = currentBounds.Y;

      switch (manipulationMode)
      {
        case ManipulationMode.EdgeN:
          newHeight = currentBounds.Height - mouseDelta.Y;
          newY = currentBounds.Top + mouseDelta.Y;

          if (keepAspectRatio)
          {
            newX = currentBounds.X + (mouseDelta.Y / 2.0);
            newWidth = currentBounds.Width - mouseDelta.Y;
          }
          break;

        case ManipulationMode.EdgeNE:
          newHeight = currentBounds.Height - mouseDelta.Y;
          newY = currentBounds.Top + mouseDelta.Y;
          newWidth = currentBounds.Width + mouseDelta.X;

          if (keepAspectRatio)
          {
            newWidth = currentBounds.Width - mouseDelta.Y;
          }
          break;

        case ManipulationMode.EdgeE:
          newWidth = currentBounds.Width + mouseDelta.X;

          if (keepAspectRatio)
          {
            newY = currentBounds.Top - (mouseDelta.X / 2.0);
            newHeight = currentBounds.Height + mouseDelta.X;
          }
          break;

        case ManipulationMode.EdgeSE:
          newWidth = currentBounds.Width + mouseDelta.X;
          newHeight = currentBounds.Height + mouseDelta.Y;

          if (keepAspectRatio)
          {
            newHeight = currentBounds.Height + mouseDelta.X;
          }
          break;

        case ManipulationMode.EdgeS:
          newHeight = currentBounds.Height + mouseDelta.Y;

          if (keepAspectRatio)
          {
            newX = currentBounds.X - (mouseDelta.Y / 2.0);
            newWidth = currentBounds.Width + mouseDelta.Y;
          }
          break;

        case ManipulationMode.EdgeSW:
          newHeight = currentBounds.Height + mouseDelta.Y;
          newWidth = currentBounds.Width - mouseDelta.X;
          newX = currentBounds.Left + mouseDelta.X;

          if (keepAspectRatio)
          {
            newHeight = currentBounds.Height - mouseDelta.X;
          }
          break;

        case ManipulationMode.EdgeW:
          newWidth = currentBounds.Width - mouseDelta.X;
          newX = currentBounds.Left + mouseDelta.X;

          if (keepAspectRatio)
          {
            newY = currentBounds.Y + (mouseDelta.X / 2.0);
            newHeight = currentBounds.Height - mouseDelta.X;
          }
          break;

        case ManipulationMode.EdgeNW:
          newHeight = currentBounds.Height - mouseDelta.Y;
          newY = currentBounds.Top + mouseDelta.Y;
          newWidth = currentBounds.Width - mouseDelta.X;
          newX = currentBounds.Left + mouseDelta.X;

          if (keepAspectRatio)
          {
            newWidth = currentBounds.Width - mouseDelta.Y;
            newX = currentBounds.Left + mouseDelta.Y;
          }
          break;

        // Moving keeps the size, so a move that would push any side past a limit is rejected as a
        // whole rather than clamped.
        case ManipulationMode.Inside:
          newX += mouseDelta.X;
          newY += mouseDelta.Y;
          break;
      }

      // The right limit is 1.0; the bottom limit is the image height in width units.
      if ((newHeight == 0) ||
          (newWidth == 0) ||
          (newX < 0) ||
          (newY < 0) ||
          (newHeight < NormalizedCroppingRegionMinHeight) ||
          (newWidth < NormalizedCroppingRegionMinWidth) ||
          (newWidth > NormalizedCroppingRegionMaxWidth) ||
          (newHeight > NormalizedCroppingRegionMaxHeight) ||
          (newX + newWidth > 1.0) ||
          (newY + newHeight > imageViewerRectangle.Height / imageViewerRectangle.Width))
      {
        // Example: the default region dragged EdgeE by 0.05 gives width 0.85, and X+Width is 0.95,
        // which is accepted; a further 0.1 would reach 1.05 and be rejected.
        return false;
      }

      // The external veto is asked only after every built-in limit has passed.
      if (!NotifyValidateCroppingRegion(new Rect(newX, newY, newWidth, newHeight)))
      {
        return false;
      }

      // Setting the property redraws through OnChanged before the change event fires.
      NormalizedCroppingRegion = new Rect(newX, newY, newWidth, newHeight);
      NotifyNormalizedCroppingRegionChanged();
      return true;
    }
    #endregion

    #region Overrides
    public override void Unload()
    {
    }

    public override void Load()
    {
    }

    public override void MouseEnter(MouseEventArgs e)
    {
    }

    public override void MouseLeave(MouseEventArgs e)
    {
    }

    public override void MouseMove(MouseEventArgs e)
    {
      var ebsdViewer = ImageViewer as EbsdImageViewer;
      if (EditorVisual == null || ebsdViewer == null || ebsdViewer.EbsdImage == null)
      {
        return;
      }

      // The stored position and the current one both go through GetTransformedPosition, so their
      // difference is taken in a single coordinate space.
      var mouseLocation = GetTransformedPosition(e.GetPosition(EditorVisual));

      if (isChanging)
      {
        var mouseDelta = mouseLocation - previousMousePosition;

        // Dividing by the image width converts view units into region units, so with width 400 a
        // 20-unit move is 0.05. previousMousePosition advances only when a step is accepted, so a
        // rejected delta accumulates into the next try.
        if (mouseDelta.Length > 0 && ChangePosition(activeManipulationMode, ShiftKeyIsDown(), (Point)(mouseDelta / imageViewerRectangle.Width)))
        {
          previousMousePosition = mouseLocation;
        }
      }
      else
      {
        var currentBounds = new Rect(imageViewerRectangle.X + (NormalizedCroppingRegion.X * imageViewerRectangle.Width), imageViewerRectangle.Y + (NormalizedCroppingRegion.Y * imageViewerRectangle.Width), NormalizedCroppingRegion.Width * imageViewerRectangle.Width, NormalizedCroppingRegion.Height * imageViewerRectangle.Width);

        // The hit band is 5 divided by CalculateScaleFactor(), so it narrows as that factor grows.
        var controlPadding = 5 / CalculateScaleFactor();
        var padding = new Size(controlPadding, controlPadding);

        activeManipulationMode = GetPossibleManipulationMode(currentBounds, mouseLocation, padding);
        Cursor = GetManipulationModeCursor(activeManipulationMode);
      }
    }

    /// <summary>
    /// Ignores double clicks and non-left presses. The mode is not recomputed here, so a drag
    /// starts only if the last hover move found something other than Outside. Capturing the mouse
    /// keeps move events arriving when the cursor leaves the viewer.
    /// </summary>
    public override void MouseDown(MouseButtonEventArgs e)
    {
      if (e.ClickCount > 1)
      {
        return;
      }

      if (e.LeftButton != MouseButtonState.Pressed)
      {
        return;
      }

      var ebsdViewer = ImageViewer as EbsdImageViewer;
      if (EditorVisual == null || ebsdViewer == null || ebsdViewer.EbsdImage == null)
      {
        return;
      }

      if (activeManipulationMode != ManipulationMode.Outside)
      {
        isChanging = true;
        previousMousePosition = GetTransformedPosition(e.GetPosition(EditorVisual));
        ImageViewer.CaptureMouse();
      }
    }

    /// <summary>
    /// Ends the drag; activeManipulationMode stays set until the next hover move recomputes it.
    /// </summary>
    public override void MouseUp(MouseButtonEventArgs e)
    {
      if (isChanging)
      {
        isChanging = false;
        ImageViewer.ReleaseMouseCapture();
      }
    }

    /// <summary>
    /// The old subscription is disposed first, so a previous viewer no longer triggers redraws. The
    /// image rectangle is cached now and refreshed whenever DisplayImage changes. A locked or
    /// non-EBSD viewer gets no adorner layer, and then UpdateAdornerLayer draws nothing.
    /// </summary>
    protected override void OnImageViewerChanged(ImageViewer oldValue, ImageViewer newValue)
    {
      if (ebsdImageViewerPropertyChangedSubscription != null)
      {
        ebsdImageViewerPropertyChangedSubscription.Dispose();
        ebsdImageViewerPropertyChangedSubscription = null;
      }

      ebsdImageViewer = newValue as EbsdImageViewer;
      if (ebsdImageViewer != null)
      {
        imageViewerRectangle = (Rect)ebsdImageViewer.GetValue(ImageViewer.ImageRectangleProperty);

        ebsdImageViewerPropertyChangedSubscription = ebsdImageViewer.FromWeakPropertyChanged()
          .WherePropertyIs("DisplayImage")
          .Subscribe(e =>
          {
            imageViewerRectangle = (Rect)ebsdImageViewer.GetValue(ImageViewer.ImageRectangleProperty);
            UpdateAdornerLayer();
          });
      }
      else
      {
        imageViewerRectangle = Rect.Empty;
      }

      if (ebsdImageViewer != null && ImageViewer.GetLocked(ebsdImageViewer) == false)
      {
        adornerLayerControl = new AdornerVisualControl();
        AdornerLayer = adornerLayerControl;
        UpdateAdornerLayer();
      }
      else
      {
        adornerLayerControl = null;
        AdornerLayer = null;
      }
    }
    #endregion

    #region Private Fields
    /// <summary>
    /// Chosen while hovering and then reused by MouseDown and every drag step.
    /// </summary>
    private EbsdCroppingEditorTool.ManipulationMode activeManipulationMode = EbsdCroppingEditorTool.ManipulationMode.Outside;
        /// <summary>
        /// True only between an accepted MouseDown and MouseUp, while the viewer holds mouse
        /// capture.
        /// </summary>
        private bool isChanging = false;

        /// <summary>
        /// Last accepted drag position, in GetTransformedPosition coordinates.
        /// </summary>
        private Point previousMousePosition;

        private AdornerVisualControl adornerLayerControl;

        private EbsdImageViewer ebsdImageViewer;

        /// <summary>
        /// Cached image rectangle from the viewer; its width is the unit for all normalized region
        /// values.
        /// </summary>
        private Rect imageViewerRectangle;
        private IDisposable ebsdImageViewerPropertyChangedSubscription;
        #endregion
    }
}
