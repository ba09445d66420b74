using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using log4net;
using NORVOLOR.Mustang.Controls.Properties;
using NORVOLOR.Mustang.Data.Ebsd;
using NORVOLOR.Mustang.EBSD.DataAnalysis.PoleFigure;
using NORVOLOR.Mustang.Utilities;
using System.Windows.Media.TextFormatting;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Visual for pole figures of a sample
    /// </summary>
    public class PoleFigureSetVisual : FrameworkElement
    {
        #region Constants

        /// <summary>
        /// Width kept free beside the figures, presumably for the color key. It is taken off the
        /// width handed to the helper only when the element is wider than this reserve. For
        /// example, 500 wide gives the helper 460, while 30 wide passes 30 unchanged.
        /// </summary>
        private const double ReserveSpaceForColorKey = 40;

        #endregion Constants

        #region private fields

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool loaded;
        private System.Windows.Controls.Primitives.Popup infoPopup;
        private System.Windows.Controls.TextBlock infoText;
        private Point screenStartPoint = new Point(0, 0);

        /// <summary>
        /// Provides access to transformation etc.
        /// </summary>
        private PoleFigureSetVisualHelper poleFigureSetVisualHelper;

        #endregion

        #region Construction
        static PoleFigureSetVisual()
        {
            // The text font properties are re-registered here with AffectsRender, so changing any
            // font property repaints the labels drawn in OnRender. The defaults are Segoe UI at
            // size 14.
            FontFamilyProperty = TextElement.FontFamilyProperty.AddOwner(typeof(PoleFigureSetVisual),
                new FrameworkPropertyMetadata(new System.Windows.Media.FontFamily("Segoe UI"), FrameworkPropertyMetadataOptions.AffectsRender));
            FontSizeProperty = TextElement.FontSizeProperty.AddOwner(typeof(PoleFigureSetVisual),
                new FrameworkPropertyMetadata(14.0, FrameworkPropertyMetadataOptions.AffectsRender));
            FontStretchProperty = TextElement.FontStretchProperty.AddOwner(typeof(PoleFigureSetVisual),
                new FrameworkPropertyMetadata(FontStretches.Normal, FrameworkPropertyMetadataOptions.AffectsRender));
            FontStyleProperty = TextElement.FontStyleProperty.AddOwner(typeof(PoleFigureSetVisual),
                new FrameworkPropertyMetadata(FontStyles.Normal, FrameworkPropertyMetadataOptions.AffectsRender));
            FontWeightProperty = TextElement.FontWeightProperty.AddOwner(typeof(PoleFigureSetVisual),
                new FrameworkPropertyMetadata(FontWeights.Normal, FrameworkPropertyMetadataOptions.AffectsRender));

            // Clipping is on by default, so zoomed or panned figures that reach past the render
            // size are cut off at the element's edge.
            ClipToBoundsProperty.OverrideMetadata(typeof(PoleFigureSetVisual),
                new PropertyMetadata(true));
            // Nearest-neighbor scaling keeps bitmap pixels sharp instead of blending them when the
            // figures are scaled.
            RenderOptions.BitmapScalingModeProperty.OverrideMetadata(typeof(PoleFigureSetVisual),
                new FrameworkPropertyMetadata(BitmapScalingMode.NearestNeighbor));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PoleFigureSetVisual"/> class.
        /// </summary>
        public PoleFigureSetVisual()
        {
            Unloaded += PoleFigureSetVisualUnloaded;
            Loaded += PoleFigureSetVisualLoaded;
        }

        #endregion Construction

        #region Events handling

        private void PoleFigureSetVisualLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised more than once without an Unloaded in between. This guard stops
            // the handlers from being attached twice.
            if (loaded)
            {
                return;
            }

            loaded = true;

            if (PoleFigureSet != null)
            {
                // OnPoleFigureSetChanged may already have attached this handler. Removing it
                // before adding it guarantees exactly one subscription.
                PoleFigureSet.PoleFigureSetDataChanged -= PoleFigureSet_PoleFigureSetDataChanged;
                PoleFigureSet.PoleFigureSetDataChanged += PoleFigureSet_PoleFigureSetDataChanged;
                // The data may have changed while the element was unloaded and unsubscribed, so
                // the helper is rebuilt on the next render.
                CreateTransformationDueToDataChange = true;
            }
           
            if (PoleFigureDisplaySettings != null)
            {
                // This subscription is paired with the removal in the Unloaded handler. It is made
                // only while the element is loaded.
                PoleFigureDisplaySettings.PropertyChanged += PoleFigureDisplaySettings_PropertyChanged;
            }

            InitializePopup();

            // Queued on the dispatcher rather than invalidated directly inside the Loaded handler.
            Dispatcher.BeginInvoke(() => this.InvalidateVisual());
        }

        private void PoleFigureSetVisualUnloaded(object sender, RoutedEventArgs e)
        {
            if (!loaded)
            {
                return;
            }

            loaded = false;

            if (PoleFigureSet != null)
            {
                PoleFigureSet.PoleFigureSetDataChanged -= PoleFigureSet_PoleFigureSetDataChanged;
            }

            if (PoleFigureDisplaySettings != null)
            {
                PoleFigureDisplaySettings.PropertyChanged -= PoleFigureDisplaySettings_PropertyChanged;
            }

            UninitializePopup();
        }

        private void PoleFigureDisplaySettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a ShowGreatCircles change causes a redraw here. Other display setting changes
            // are not picked up by this handler.
            if (e.PropertyName == nameof(IPoleFigureDisplaySettings.ShowGreatCircles)) // grid settings changed
            {
                Dispatcher.BeginInvoke(InvalidateVisual);
            }
        }

        /// <summary>
        /// Called at loaded initialize popup.
        /// </summary>
        private void InitializePopup()
        {
            if (infoPopup == null)
            {
                infoPopup = new System.Windows.Controls.Primitives.Popup();
                // The popup opens at the mouse point, shifted 10 right and 20 down, so it does not
                // sit under the cursor.
                infoPopup.Placement = PlacementMode.MousePoint;
                infoPopup.AllowsTransparency = true;
                infoPopup.HorizontalOffset = 10;
                infoPopup.VerticalOffset = 20;
            }
        }

        /// <summary>
        /// Uninitialize popup at unloaded.
        /// </summary>
        private void UninitializePopup()
        {
            if (infoPopup != null)
            {
                // Detaching the child and dropping the text block lets a later Loaded start with a
                // fresh popup, and UpdatePopupState then rebuilds its content.
                infoPopup.Child = null;
                infoPopup.IsOpen = false;
                infoPopup = null;
            }

            infoText = null;
        }

        /// <summary>
        /// Updates the popup state.
        /// </summary>
        /// <param name="e">The e.</param>
        private void UpdatePopupState(MouseEventArgs e)
        {
            var poleFigureSet = this.PoleFigureSet as PoleFigureSet;
            if (poleFigureSet == null)
            {
                return;
            }

            // While a rebuild or resize is pending, the helper may not exist yet or may hold
            // geometry for an old size. Hit testing waits until the next render has updated it.
            if (NeedToUpdateTransformation)
            {
                return;
            }

            var pos = e.GetPosition(this);

            // A negative index means the pointer is not over any pole figure.
            int index = poleFigureSetVisualHelper.GetIndexOfPoleFigure(pos);
            if (index < 0)
            {
                // Closing open infoPopup
                if (infoPopup != null)
                {
                    infoPopup.IsOpen = false;
                }

                UpdateCursor();
                return;
            }

            var unTransformed = poleFigureSetVisualHelper.ReverseTransform(pos);

            // This guards against the helper reporting an index beyond the set's current list of
            // figures.
            if (index < poleFigureSet.PoleFigures.Count)
            {
                poleFigureSet.UpdatePoleFigureInfo(unTransformed, poleFigureSet.PoleFigures[index]);
            }

            // Without info the popup keeps its previous state. OnMouseMove still updates the
            // cursor afterwards.
            if (poleFigureSet.CurrentPoleFigureInfo == null)
            {
                return;
            }

            if (infoPopup != null)
            {
                // The popup is shown only when the info under the pointer is valid.
                infoPopup.IsOpen = poleFigureSet.CurrentPoleFigureInfo.Valid;

                if (infoPopup.IsOpen)
                {
                    // Clearing IsOpen closes the popup again, so reopening it below places it at
                    // the current mouse point. MousePoint placement is taken when the popup opens,
                    // and this is how the popup follows the pointer.
                    infoPopup.ClearValue(Popup.IsOpenProperty);

                    // Format arguments are, in order, pointer X, pointer Y, the info's Mud value
                    // and a line break. The resource string must use them in that order.
                    string text = string.Format(
                        CultureInfo.CurrentCulture, Properties.Resources.PoleFigureInfoFormatString, pos.X, pos.Y,
                        poleFigureSet.CurrentPoleFigureInfo.Mud, Environment.NewLine);

                    // The border and text block are built once per popup. Later moves only replace
                    // the text.
                    if (infoText == null)
                    {
                        infoText = new System.Windows.Controls.TextBlock { Foreground = Brushes.White, Text = text };
                        infoPopup.Child = new Border
                        {
                            Background = new SolidColorBrush(Colors.Black) { Opacity = 0.7 },
                            CornerRadius = new CornerRadius(3),
                            Padding = new Thickness(3),
                            Child = infoText
                        };
                    }
                    else
                    {
                        infoText.Text = text;
                    }

                    infoPopup.IsOpen = true;
                }

            }

            UpdateCursor();
        }

        protected void UpdateCursor()
        {
            // Cursor priority is the Info cursor while the popup shows, then Pan while the mouse
            // is captured, otherwise the default. The cursor is reset only when one is set.
            if (infoPopup != null && infoPopup.IsOpen)
            {
                this.Cursor = Cursors.Info;
            }
            else if (this.IsMouseCaptured)
            {
                this.Cursor = Cursors.Pan;
            }
            else if (this.Cursor != null)
            {
                this.Cursor = null;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Property PoleFigureSet.
        /// </summary>
        public static readonly DependencyProperty PoleFigureSetProperty =
            DependencyProperty.Register("PoleFigureSet", typeof(IPoleFigureSet), typeof(PoleFigureSetVisual),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
                                              OnPoleFigureSetChanged));

        /// <summary>
        /// The dependency property for the type of data, which should be presented.
        /// </summary>
        public static readonly DependencyProperty PoleFigureDataDisplayModeProperty =
            DependencyProperty.Register("PoleFigureDataDisplayMode", typeof(PoleFigureDataDisplayMode),
            typeof(PoleFigureSetVisual),
            new FrameworkPropertyMetadata(PoleFigureDataDisplayMode.Contoured2D, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The dependency property for the current settings for pole figure display.
        /// </summary>
        public static readonly DependencyProperty PoleFigureDisplaySettingsProperty =
            DependencyProperty.Register("PoleFigureDisplaySettings", typeof(IPoleFigureDisplaySettings),
            typeof(PoleFigureSetVisual),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// This is a fixed size of 1960 by 2000, independent of the control's render size. It is
        /// assigned to every pole figure set given to this control.
        /// </summary>
        public static Size DefaultPoleFigureSetSize
        {
            get
            {
                var renderSize = 1960.0;
                var height = 2000;
                return new Size(renderSize, height);
            }
        }

        #endregion

        #region Public interfaces / dependency properties

        /// <summary>
        /// Gets or sets the pole figure set.
        /// </summary>
        /// <value>The IPPole figure set.</value>
        public IPoleFigureSet PoleFigureSet
        {
            get => (IPoleFigureSet)GetValue(PoleFigureSetProperty);
            set => SetValue(PoleFigureSetProperty, value);
        }

        /// <summary>
        /// Gets or sets the type of data, which should be presented.
        /// </summary>
        public PoleFigureDataDisplayMode PoleFigureDataDisplayMode
        {
            get => (PoleFigureDataDisplayMode)GetValue(PoleFigureDataDisplayModeProperty);
            set => SetValue(PoleFigureDataDisplayModeProperty, value);
        }

        /// <summary>
        /// Gets or sets the current settings for pole figure display.
        /// </summary>
        public IPoleFigureDisplaySettings PoleFigureDisplaySettings
        {
            get => (IPoleFigureDisplaySettings)GetValue(PoleFigureDisplaySettingsProperty);
            set => SetValue(PoleFigureDisplaySettingsProperty, value);
        }

        /// <summary>
        /// The dependency property for the highlighted orientation.
        /// </summary>
        public static readonly DependencyProperty HighlightedOrientationProperty =
            DependencyProperty.Register("HighlightedOrientation", typeof(Euler), typeof(PoleFigureSetVisual),
                new FrameworkPropertyMetadata(new Euler(0,0,0), FrameworkPropertyMetadataOptions.AffectsRender, OnHilightedOrientationChanged));

        /// <summary>
        /// The dependency property for the color of the highlighted orientation.
        /// </summary>
        public static readonly DependencyProperty HighlightedColorProperty =
            DependencyProperty.Register("HighlightedColor", typeof(System.Windows.Media.Color), typeof(PoleFigureSetVisual),
                new FrameworkPropertyMetadata(System.Windows.Media.Colors.Transparent, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The dependency property for the background color.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor", typeof(System.Windows.Media.Color), typeof(PoleFigureSetVisual),
                new FrameworkPropertyMetadata(System.Windows.Media.Colors.Transparent, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The dependency property for label color.
        /// </summary>
        public static readonly DependencyProperty LabelColorProperty =
            DependencyProperty.Register("LabelColor", typeof(System.Windows.Media.Color), typeof(PoleFigureSetVisual),
            new FrameworkPropertyMetadata(System.Windows.Media.Colors.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The dependency property for the font family of the label strings.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty;

        /// <summary>
        /// The dependency property for the font size of the label strings.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty;

        /// <summary>
        /// The dependency property for the font stretch of the label strings.
        /// </summary>
        public static readonly DependencyProperty FontStretchProperty;

        /// <summary>
        /// The dependency property for the font style of the label strings.
        /// </summary>
        public static readonly DependencyProperty FontStyleProperty;

        /// <summary>
        /// The dependency property for the font weight of the label strings.
        /// </summary>
        public static readonly DependencyProperty FontWeightProperty;

        /// <summary>
        /// Gets or sets the hilighted orientation.
        /// </summary>
        public Euler HighlightedOrientation
        {
            get => (Euler)GetValue(HighlightedOrientationProperty);
            set => SetValue(HighlightedOrientationProperty, value);
        }

        /// <summary>
        /// Gets or sets the color of the hilighted orientation.
        /// </summary>
        public System.Windows.Media.Color HighlightedColor
        {
            get => (System.Windows.Media.Color)GetValue(HighlightedColorProperty);
            set => SetValue(HighlightedColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        public System.Windows.Media.Color BackgroundColor
        {
            get => (System.Windows.Media.Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the color for the label strings.
        /// </summary>
        public System.Windows.Media.Color LabelColor
        {
            get => (System.Windows.Media.Color)GetValue(LabelColorProperty);
            set => SetValue(LabelColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the font family of the label strings.
        /// </summary>
        [Localizability(LocalizationCategory.Font)]
        public System.Windows.Media.FontFamily FontFamily
        {
            get => (System.Windows.Media.FontFamily)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        /// <summary>
        /// Gets or sets the font size of the label strings.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(FontSizeConverter))]
        [Localizability(LocalizationCategory.None)]
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the font stretch of the label strings.
        /// </summary>
        public FontStretch FontStretch
        {
            get => (FontStretch)GetValue(FontStretchProperty);
            set => SetValue(FontStretchProperty, value);
        }

        /// <summary>
        /// Gets or sets the font style of the label strings.
        /// </summary>
        public FontStyle FontStyle
        {
            get => (FontStyle)GetValue(FontStyleProperty);
            set => SetValue(FontStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets the font weight of the label strings.
        /// </summary>
        public FontWeight FontWeight
        {
            get => (FontWeight)GetValue(FontWeightProperty);
            set => SetValue(FontWeightProperty, value);
        }
        #endregion
        #region Dependency property PoleFigureSet

        /// <summary>
        /// Called if the value of the pole figure set changes.
        /// </summary>
        /// <param name="d">The sender of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPoleFigureSetChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var uiElement3D = d as PoleFigureSetVisual;
            uiElement3D?.OnPoleFigureSetChanged(e);
        }

        /// <summary>
        /// Called if the value of the pole figure set changes.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnPoleFigureSetChanged(DependencyPropertyChangedEventArgs e)
        {
            var oldSet = e.OldValue as IPoleFigureSet;
            var newSet = e.NewValue as IPoleFigureSet;

            if (oldSet != null)
            {
                oldSet.PoleFigureSetDataChanged -= PoleFigureSet_PoleFigureSetDataChanged;
            }

            if (newSet != null)
            {
                newSet.PoleFigureSetDataChanged += PoleFigureSet_PoleFigureSetDataChanged;
                // The size is written into the set on every assignment, overwriting any size the
                // set had before.
                newSet.Size = DefaultPoleFigureSetSize;
                CreateTransformationDueToDataChange = true;
                Dispatcher.BeginInvoke(() => this.InvalidateVisual());
            }
            else
            {
                // invalidate transformation of display object (size of pole figure could have changed)
                poleFigureSetVisualHelper = null;
            }
        }

        #endregion

        #region Dependency property HilightedOrientationProperty

        /// <summary>
        /// Called if the value of the HilightedOrientationProperty changes.
        /// </summary>
        /// <param name="d">The sender of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnHilightedOrientationChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var uiElement3D = d as PoleFigureSetVisual;
            uiElement3D?.OnHilightedOrientationChanged(e);
        }

        /// <summary>
        /// Called if the value of the HilightedOrientationProperty changes.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnHilightedOrientationChanged(DependencyPropertyChangedEventArgs e)
        {
            // In Contoured2D mode a highlight change does not trigger a redraw. The new value is
            // used at the next redraw caused by something else.
            if (PoleFigureDataDisplayMode == PoleFigureDataDisplayMode.Contoured2D)
            {
                return;
            }

           Dispatcher.BeginInvoke(() => InvalidateVisual());
        }

        #endregion

        #region Handling of event PoleFigureSet PoleFigureSetDataChanged

        /// <summary>
        /// Handles the event PoleFigureSet.PoleFigureSetDataChanged
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="NORVOLOR.Mustang.EBSD.DataAnalysis.PoleFigure.PoleFigureSetChangedArgs"/> instance containing the event data.</param>
        private void PoleFigureSet_PoleFigureSetDataChanged(object sender, PoleFigureSetChangedArgs e)
        {
            // Any kind of change, whether annotations, bitmap or contour lines, rebuilds the
            // helper instead of updating only the changed part.
            Log.DebugFormat("PoleFigureSetChanged {0} {1} {2}", e.AnnotationsChanged, e.BitmapChanged, e.ContourLinesChanged);
            CreateTransformationDueToDataChange = true;
            Dispatcher.BeginInvoke(() => InvalidateVisual());
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Specifies the arrange/layout routine.
        /// </summary>
        /// <param name="availableSize">The space available to arrange this element into.</param>
        /// <returns>
        /// The size required to lay out the element.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // With an unbounded size, for example inside a scroll viewer, the base implementation
            // is used and the resize flag stays unchanged.
            if (double.IsNaN(availableSize.Width) || double.IsInfinity(availableSize.Width) ||
                double.IsNaN(availableSize.Height) || double.IsInfinity(availableSize.Height))
            {
                return base.MeasureOverride(availableSize);
            }

            // Every finite measure marks the helper for a resize, even when the size did not
            // change.
            AdjustTransformationDueToWindowSizeChange = true;

            // Can't return a NaN dimension because can cause memory leak inside WPF
            return availableSize;
        }

        #endregion

        #region Rendering and transformation

        #region Transformation

        private bool AdjustTransformationDueToWindowSizeChange { get; set; }

        private bool CreateTransformationDueToDataChange { get; set; }

        /// <summary>
        /// Nodes the need to update transformation.
        /// </summary>
        private bool NeedToUpdateTransformation => CreateTransformationDueToDataChange || AdjustTransformationDueToWindowSizeChange;

        /// <summary>
        /// Updates the transformation.
        /// </summary>
        private void UpdateTransformation()
        {
            // A zero-sized element leaves both flags set, so the next render with a real size
            // tries again.
            if (this.RenderSize.Width <= 0 || this.RenderSize.Height <= 0)
            {
                return;
            }

            double visualWidth = this.RenderSize.Width;

            if (visualWidth > ReserveSpaceForColorKey)
            {
                visualWidth -= ReserveSpaceForColorKey;
            }

            // The helper is rebuilt when the data changed or none exists yet. Otherwise the
            // existing one is only resized.
            if (poleFigureSetVisualHelper == null || CreateTransformationDueToDataChange)
            {
                poleFigureSetVisualHelper = new PoleFigureSetVisualHelper(
                    PoleFigureSet, visualWidth, this.RenderSize.Height);
            }
            else
            {
                poleFigureSetVisualHelper.Resize(visualWidth, this.RenderSize.Height);
            }

            // The flags are cleared only after the helper matches the current data and size.
            CreateTransformationDueToDataChange = false;
            AdjustTransformationDueToWindowSizeChange = false;
        }

        #endregion Transformation

        #region Zoom

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            DoZoom(e);
        }

        /// <summary>
        /// Zoom on Mouse position with the index of Poll figure using mouse wheel.
        /// </summary>
        /// <param name="e">Input parameter </param>
        private void DoZoom(MouseWheelEventArgs e)
        {
            // Before the first render there is no helper, so wheel input is ignored.
            if (poleFigureSetVisualHelper == null)
            {
                return;
            }

            var mousePosition = e.GetPosition(this);
            poleFigureSetVisualHelper.DoZoom(mousePosition, e.Delta);
            Dispatcher.BeginInvoke(() => this.InvalidateVisual());
        }

        #endregion Zoom

        #region Pan

        /// <summary>
        /// invoked when changed position of mouse left Button.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // The start point is recorded on every press. DoPan uses it only when the mouse was
            // captured.
            screenStartPoint = e.GetPosition(this);

            // Capture, and with it panning, starts only when the press lands on a pole figure.
            if (poleFigureSetVisualHelper == null || poleFigureSetVisualHelper.GetIndexOfPoleFigure(screenStartPoint) < 0)
            {
                return;
            }

            this.CaptureMouse();
        }

        /// <summary>
        /// invoked when released mouse left button for Pan the selected pole figure.
        /// </summary>
        /// <param name="e">Parameter input is mouse Button args.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            DoPan(e);
        }

        /// <summary>
        /// invokes method for dragging pole figure.
        /// </summary>
        /// <param name="e">Parameter input is mouse Button args.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The info popup is suppressed while dragging, because capture means a pan is in
            // progress.
            if (!IsMouseCaptured)
            {
                UpdatePopupState(e);
            }
            // Closing open infoPopup
            else if (infoPopup != null)
            {
                infoPopup.IsOpen = false;
            }

            UpdateCursor();
        }

        /// <summary>
        /// Invoked when toll tip closes while leaving the mouse.
        /// </summary>
        /// <param name="e">Parameter input is mouse Button args.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            if (infoPopup != null)
            {
                infoPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Method for dragging pole figure on mouse button release.
        /// </summary>
        /// <param name="e">Parameter input is mouse Button args.</param>
        private void DoPan(MouseButtonEventArgs e)
        {
            var doPan = false;

            if (this.IsMouseCaptured)
            {
                var mousePosition = e.GetPosition(this);

                // A press and release at the same point is a click, not a pan. Capture is still
                // released below.
                if (mousePosition.X != screenStartPoint.X ||
                    mousePosition.Y != screenStartPoint.Y)
                {
                    int newIndex = poleFigureSetVisualHelper.GetIndexOfPoleFigure(mousePosition);
                    int oldIndex = poleFigureSetVisualHelper.GetIndexOfPoleFigure(screenStartPoint);

                    // The pan is applied only if the drag starts and ends on the same figure. A
                    // release over another figure or outside all figures discards the drag. For
                    // example, a start at (100,50) and a release at (130,40) pan that figure by
                    // (30,-10).
                    if (oldIndex == newIndex)
                    {
                        var offset =
                            new Point(mousePosition.X - screenStartPoint.X,
                                      mousePosition.Y - screenStartPoint.Y);
                        poleFigureSetVisualHelper.SetPanOffsets(oldIndex, offset);
                        doPan = true;
                    }
                }

                // Capture is released whether or not a pan was applied, so the next move shows the
                // popup again.
                this.ReleaseMouseCapture();

                if (doPan)
                {
                    Dispatcher.BeginInvoke(() => InvalidateVisual());
                }
            }
        }

        #endregion Pan

        /// <summary>
        /// Resets the pan and the zoom of the current selected Pole figures.
        /// </summary>
        public void ResetPanZoom()
        {
            if (poleFigureSetVisualHelper == null)
            {
                return;
            }

            poleFigureSetVisualHelper.ResetPanZoom();
            Dispatcher.BeginInvoke(() => InvalidateVisual());
        }

        public bool CanResetPanZoom()
        {
            // This is false until the first render has created the helper.
            return poleFigureSetVisualHelper != null && poleFigureSetVisualHelper.CanResetPanZoom();
        }

        #endregion Rendering and transformation

        #region Overrides

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system.
        /// The rendering instructions for this element are not used directly when this method is invoked, and are
        /// instead preserved for later asynchronous use by layout and drawing.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (PoleFigureSet != null)
            {
                Log.DebugFormat("Rendering {0}", PoleFigureSet.Label);
                DrawPoleFigureSet(drawingContext);
            }
        }

        #endregion Overrides

        #region OnRenderHelper

        /// <summary>
        /// Draws the pole figures.
        /// </summary>
        /// <param name="drawingContext">the drawing context</param>
        private void DrawPoleFigureSet(DrawingContext drawingContext)
        {
            // Before Loaded, or after Unloaded, nothing is drawn, not even the background.
            if (!loaded)
            {
                return;
            }

            if (PoleFigureDisplaySettings == null)
            {
                return;
            }

            // An empty set draws nothing, including no background.
            if (PoleFigureSet.PoleFigures.Count <= 0)
            {
                return;
            }

            if (this.RenderSize.Width <= 0 || this.RenderSize.Height <= 0)
            {
                return;
            }

            // The brush is frozen because it is not changed after creation.
            var backgroundBrush = new SolidColorBrush(BackgroundColor);
            backgroundBrush.Freeze();

            drawingContext.DrawRectangle(backgroundBrush, null, new Rect(
                0, 0, this.RenderSize.Width, this.RenderSize.Height));

            // The helper is built or resized here, during render, so it uses the final RenderSize
            // after layout.
            if (poleFigureSetVisualHelper == null || NeedToUpdateTransformation)
            {
                UpdateTransformation();
            }

            // The full render size is passed here, while the helper was sized to the width minus
            // the reserve for the color key.
            poleFigureSetVisualHelper.Draw(drawingContext, this.RenderSize, PoleFigureDisplaySettings,
                this.PoleFigureDataDisplayMode, this.HighlightedOrientation, this.HighlightedColor,
                this.LabelColor, this.FontFamily, this.FontStyle, this.FontWeight, FontStretch, FontSize);
        }

        #endregion
    }
}
