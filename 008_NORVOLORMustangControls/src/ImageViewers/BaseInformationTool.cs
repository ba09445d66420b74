/*
 * Shows a small semi-transparent popup that follows the mouse over an image viewer and displays
 * information about the pixel under the cursor. The popup belongs to the viewer and is fetched
 * lazily once the tool is attached. Mouse enter builds the popup's text content. Each move then
 * repositions the popup in screen units, moves the viewer's shadow cursor, converts the position
 * to a clamped pixel index, and asks a strategy from the info tool service for the text and the
 * visibility. Mouse leave closes the popup and hides the shadow cursor. Moves do nothing until
 * MouseEnter has set infoPopup.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using log4net;
using Point = System.Windows.Point;

namespace NORVOLOR.Mustang.Controls.ImageViewers;

public class BaseInformationTool : EditorTools.ImageEditorTool
{
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Null when the parameterless constructor is used; then no strategy is found, the text stays
    /// empty and the popup's open state is left as it was.
    /// </summary>
    private readonly EditorTools.IInfoToolService infoToolService;

    // Only created if needed
    private Lazy<Popup> lazyInfoPopup;
    
    // Keep a local copy of the referenced Popup to ensure it doesn't get disposed before our access to it.
    private Popup infoPopup;
    
    private TextBlock infoText;

    public BaseInformationTool()
    {
    }

    public BaseInformationTool(EditorTools.IInfoToolService infoToolService)
    {
        this.infoToolService = infoToolService;
    }

    protected override void SubscribeToViewerEvents(ImageViewer newValue)
    {
        base.SubscribeToViewerEvents(newValue);
        // Re-created on each attach so the first read takes InfoPopup from the newly attached
        // viewer rather than from an earlier one.
        lazyInfoPopup = new Lazy<Popup>(GetInfoPopup);
    }

    protected override void UnsubscribeFromViewerEvents(ImageViewer oldValue)
    {
        base.UnsubscribeFromViewerEvents(oldValue);
        // Clearing the child drops this tool's TextBlock from the shared popup; with infoText
        // reset below, CreateInfoText builds fresh content on the next entry.
        if (infoPopup != null)
        {
            infoPopup.Child = null;
            infoPopup.IsOpen = false;
            infoPopup = null;
        }

        lazyInfoPopup = new Lazy<Popup>(GetInfoPopup);
        infoText = null;
    }

    public override void MouseEnter(MouseEventArgs e)
    {
        CreateInfoText();
        UpdatePopupState(e);
        base.MouseEnter(e);
    }

    protected void CreateInfoText()
    {
        // Lazy caches even a null result, so if the viewer had no popup at first read, every call
        // returns below until the tool is attached again.
        if (infoPopup == null)
        {
            infoPopup = lazyInfoPopup.Value;
        }

        if (infoPopup == null)
        {
            return;
        }

        if (infoText == null)
        {
            infoText = new TextBlock
            {
                Foreground = Brushes.White,
                Text = string.Empty
            };

            infoPopup.Child = new Border
            {
                Background = new SolidColorBrush(Colors.Black) { Opacity = 0.5 },
                CornerRadius = new CornerRadius(3),
                Padding = new Thickness(3),
                Child = infoText
            };
        }

        // Set on every entry so placement is relative to the currently attached viewer.
        infoPopup.PlacementTarget = ImageViewerAsFrameworkElement;
    }

    private Popup GetInfoPopup()
    {
        return ImageViewer?.InfoPopup;
    }

    public override void MouseLeave(MouseEventArgs e)
    {
        if (infoPopup != null)
        {
            infoPopup.IsOpen = false;
            ImageViewer.ShadowCursorPosition = new Point(-1, -1);
            ImageViewer.ShadowCursorVisibility = Visibility.Collapsed;
        }
    }

    public override void MouseMove(MouseEventArgs e)
    {
        UpdatePopupState(e);
    }


    private void SetInfoPopupPosition(MouseEventArgs e)
    {
        Point editorPoint = e.GetPosition(ImageViewerAsFrameworkElement);
        // Places the popup 10 units right of and 20 below the pointer, so it does not sit under
        // the cursor.
        editorPoint += new Vector(10, 20);
        Point screenPoint = ImageViewerAsFrameworkElement.PointToScreen(editorPoint);
        // PointToScreen gives device pixels, while AbsolutePoint offsets are in device-independent
        // units; dividing by the DPI scale converts back, e.g. screen X 300 at 150% scaling (M11 =
        // 1.5) gives an offset of 200.
        Matrix dpiFactors = CalculateDpiFactors();
        double factorX = dpiFactors.M11;
        double factorY = dpiFactors.M22;
        ImageViewer.InfoPopup.Placement = PlacementMode.AbsolutePoint;
        ImageViewer.InfoPopup.HorizontalOffset = screenPoint.X / factorX;
        ImageViewer.InfoPopup.VerticalOffset = screenPoint.Y / factorY;
        ImageViewer.ShadowCursorVisibility = Visibility.Visible;
    }

    private void UpdatePopupState(MouseEventArgs e)
    {
        if (infoPopup == null)
        {
            return;
        }

        SetInfoPopupPosition(e);

        //calculate image position
        Point screenMousePosition = e.GetPosition(EditorVisual);
        // The same transformed point drives both the shadow cursor and the pixel lookup, which
        // treats it as a normalised image position.
        Point transformedMousePosition = GetTransformedPosition(screenMousePosition);
        ImageViewer.ShadowCursorPosition = transformedMousePosition;
        //get info popup text
        UpdateInfoDisplay(transformedMousePosition);
    }


    protected void UpdateInfoDisplay(Point point)
    {
        try
        {
            UpdateInfoText(point);

            //determine popup visibility
            EditorTools.IImageInformationStrategy informationStrategy =
                infoToolService?.GetInformationStrategy(ImageViewer.DisplayImage.ImageData.GetType());
            // Without a strategy the popup's IsOpen is not touched, so it keeps whatever state it
            // had.
            if (informationStrategy != null)
            {
                infoPopup.IsOpen = informationStrategy.IsPointWithinImageRegion(point, ImageViewer) &&
                                   informationStrategy.IsValidImageType(ImageViewer.DisplayImage.ImageData);
            }
        }
        catch (ObjectDisposedException ex)
        {
            // A disposed object during lookup only closes the popup; the cursor is still updated
            // below to match.
            Log.Info("Failed to UpdatePopupState", ex);
            infoPopup.IsOpen = false;
        }

        UpdateCursor();
    }
    
    private void UpdateInfoText(Point mousePositionNormalised)
    {
        Log.DebugFormat(CultureInfo.InvariantCulture, "MouseMove {0}", mousePositionNormalised);

        var mousePositionPixelCoordinates = GetPixelPositionFromNormalisedPosition(mousePositionNormalised);

        EditorTools.IImageInformationStrategy informationStrategy =
            infoToolService?.GetInformationStrategy(ImageViewer.DisplayImage.ImageData.GetType());
        if (informationStrategy != null)
        {
            // Coordinates are already floored and clamped, so the casts to int lose nothing and
            // stay inside the image.
            infoText.Text = informationStrategy.GetPixelInformation((int)mousePositionPixelCoordinates.X,
                (int)mousePositionPixelCoordinates.Y, ImageViewer.DisplayImage.ImageData);
        }
    }

    private Point GetPixelPositionFromNormalisedPosition(Point mousePositionNormalised)
    {
        Point mousePositionPixelCoordinates = new Point();
        // Map a normalised position to a pixel index: with Offset.X 2.0 and PixelSize 0.5, X
        // 3.3 gives floor(2.6) = 2.
        mousePositionPixelCoordinates.X =
            Math.Floor((mousePositionNormalised.X - ImageViewer.DisplayImage.ImageData.Offset.X) /
                       ImageViewer.DisplayImage.ImageData.PixelSize);
        mousePositionPixelCoordinates.Y =
            Math.Floor((mousePositionNormalised.Y - ImageViewer.DisplayImage.ImageData.Offset.Y) /
                       ImageViewer.DisplayImage.ImageData.PixelSize);
        // Clamping makes positions outside the image report the nearest edge pixel: with
        // ImageWidth 100, X -3 becomes 0 and X 140 becomes 99.
        mousePositionPixelCoordinates.X = Math.Max(0, mousePositionPixelCoordinates.X);
        mousePositionPixelCoordinates.X = Math.Min(mousePositionPixelCoordinates.X,
            ImageViewer.DisplayImage.ImageData.ImageWidth - 1);
        mousePositionPixelCoordinates.Y = Math.Max(0, mousePositionPixelCoordinates.Y);
        mousePositionPixelCoordinates.Y = Math.Min(mousePositionPixelCoordinates.Y,
            ImageViewer.DisplayImage.ImageData.ImageHeight - 1);
        return mousePositionPixelCoordinates;
    }

    protected FrameworkElement ImageViewerAsFrameworkElement => ImageViewer;


    /// <summary>
    /// Sets the cursor to match the state of the info popup.
    /// </summary>
    protected void UpdateCursor()
    {
        if (infoPopup.IsOpen)
        {
            Cursor = Cursors.Info;
        }
        else
        {
            Cursor = System.Windows.Input.Cursors.No;
        }
    }
    
    /// <summary>
    /// Gets the device transform of the main window, used to correct popup positions for DPI scaling.
    /// </summary>
    public static Matrix CalculateDpiFactors()
    {
        // Callers read only the scale terms M11 and M22; the main window's presentation source
        // stands in for the whole application's DPI.
        var window = Application.Current.MainWindow;
        var source = PresentationSource.FromVisual(window);
        return source.CompositionTarget.TransformToDevice;
    }
}
