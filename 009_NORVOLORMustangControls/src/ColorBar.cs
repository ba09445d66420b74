/*
 * A WPF control that shows a one-row colour ramp with three draggable markers (black level, gamma
 * and white level) and keeps LowerValue, UpperValue and Gamma in step with them. Values are stored
 * in level units between Minimum and Maximum, while the markers and the mouse work in relative
 * positions from 0 to 1; LevelToRelativePosition and RelativePositionToLevel convert between the
 * two. On mouse-down, GetDragMode picks a marker, and each mouse-move then writes that marker's
 * position property, whose setter raises LevelsChanged. A change to the values, colours, gamma or
 * scale type redraws ColorScaleImage, and ArrangeOverride places the scale and markers on the
 * template canvas. When MinMaxValueSource is an ImageData, its Minimum and Maximum are read on a
 * pool thread and applied on the UI thread.
 */
using log4net;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.ReactiveExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A class to help the user select a color - usually used in Image display
    /// </summary>
    [TemplatePart(Name = "PART_LowerColorButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_UpperColorButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_MarkerCanvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_BlackMarker", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_WhiteMarker", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_GammaMarker", Type = typeof(FrameworkElement))]
    public class ColorBar : Control
    {
        /// <summary>
        /// Used only to record failures when reading the image source's Minimum or Maximum in
        /// UpdateMinMaxValuesAsync.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Raised, bubbling, each time a drag sets LowerValuePosition, UpperValuePosition or
        /// GammaPosition; setting LowerValue, UpperValue or Gamma directly does not raise it.
        /// </summary>
        public event RoutedEventHandler LevelsChanged
        {
            add { AddHandler(LevelsChangedEvent, value); }
            remove { RemoveHandler(LevelsChangedEvent, value); }
        }

        public static readonly RoutedEvent LevelsChangedEvent =
            EventManager.RegisterRoutedEvent("LevelsChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(ColorBar));

        /// <summary>
        /// Raised after either colour button's picker closes, whether or not the dialog was
        /// confirmed.
        /// </summary>
        public event RoutedEventHandler ColorChanged
        {
            add { AddHandler(ColorChangedEvent, value); }
            remove { RemoveHandler(ColorChangedEvent, value); }
        }

        public static readonly RoutedEvent ColorChangedEvent =
            EventManager.RegisterRoutedEvent("ColorChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(ColorBar));

        /// <summary>
        /// The two colours bind two-way by default, so a picked colour flows back to a bound
        /// source, and any change to either one redraws the ramp.
        /// </summary>
        public static readonly DependencyProperty UpperColorProperty =
            DependencyProperty.Register("UpperColor", typeof(Color), typeof(ColorBar),
                new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnColorPropertyChanged));

        public static readonly DependencyProperty LowerColorProperty =
            DependencyProperty.Register("LowerColor", typeof(Color), typeof(ColorBar),
                new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnColorPropertyChanged));

        /// <summary>
        /// Each int is read as an ARGB colour by DrawDiscreteColourScaleImage. The list is only
        /// drawn when ColorScaleType is Discrete, but any change triggers a redraw.
        /// </summary>
        public static readonly DependencyProperty DiscreteColorsProperty =
            DependencyProperty.Register("DiscreteColors", typeof(IEnumerable<int>), typeof(ColorBar),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange, OnColorPropertyChanged));

        /// <summary>
        /// The stored bounds of the level range. The public getters widen them to include the last
        /// externally set LowerValue and UpperValue, and a change re-coerces both values and
        /// redraws the ramp.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof (double), typeof (ColorBar),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange, OnMinimumChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof (double), typeof (ColorBar),
                new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsArrange, OnMaximumChanged));

        /// <summary>
        /// LowerValue and UpperValue are in level units, not relative positions. Two-way binding
        /// lets drag results reach the bound source, and AffectsArrange sends the control back
        /// through ArrangeOverride so the markers follow each change.
        /// </summary>
        public static readonly DependencyProperty LowerValueProperty =
            DependencyProperty.Register("LowerValue", typeof (double), typeof (ColorBar),
                new FrameworkPropertyMetadata(0.0,
                    FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnLowerValuePropertyChanged));

        public static readonly DependencyProperty UpperValueProperty =
            DependencyProperty.Register("UpperValue", typeof(double), typeof(ColorBar),
                new FrameworkPropertyMetadata(1.0,
                    FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnUpperValuePropertyChanged));

        /// <summary>
        /// The exponent applied to the ramp between the markers. The default of 0.5 places the
        /// gamma marker a quarter of the way from black to white (see GammaPosition).
        /// </summary>
        public static readonly DependencyProperty GammaProperty =
            DependencyProperty.Register("Gamma", typeof (double), typeof (ColorBar),
                new FrameworkPropertyMetadata(0.5,
                    FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnColorPropertyChanged));

        public static readonly DependencyProperty ColorButtonVisibilityProperty =
            DependencyProperty.Register("ColorButtonVisibility", typeof (Visibility), typeof (ColorBar),
                new UIPropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty ColorScaleTypeProperty =
            DependencyProperty.Register("ColorScaleType", typeof(ColorScaleType), typeof(ColorBar),
                    new FrameworkPropertyMetadata(ColorScaleType.Default, FrameworkPropertyMetadataOptions.AffectsArrange,
                    OnColorPropertyChanged));

        /// <summary>
        /// Read-only to callers; only the two colour-scale drawing methods assign it, through this
        /// key.
        /// </summary>
        private static readonly DependencyPropertyKey ColorScaleImagePropertyKey =
            DependencyProperty.RegisterReadOnly("ColorScaleImage", typeof (ImageSource), typeof (ColorBar), new PropertyMetadata(null));

        public static readonly DependencyProperty ColorScaleImageProperty = ColorScaleImagePropertyKey.DependencyProperty;

        /// <summary>
        /// Private registrations behind public wrappers. Their values are copied onto the marker
        /// elements once in OnApplyTemplate, and GetDragMode also checks them to decide which
        /// markers can be grabbed.
        /// </summary>
        private static readonly DependencyProperty BlackWhiteMarkerVisibleProperty =
            DependencyProperty.Register("BlackWhiteMarkerVisible", typeof (Visibility), typeof (ColorBar),
                new UIPropertyMetadata(Visibility.Visible));

        private static readonly DependencyProperty GammaMarkerVisibleProperty =
            DependencyProperty.Register("GammaMarkerVisible", typeof (Visibility), typeof (ColorBar),
                new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// An optional image whose Minimum and Maximum drive this control's range; see
        /// OnMinMaxValueSourceChanged.
        /// </summary>
        public static readonly DependencyProperty MinMaxValueSourceProperty =
            DependencyProperty.Register("MinMaxValueSource", typeof(IImageDataSource), typeof(ColorBar),
                new FrameworkPropertyMetadata(null, OnMinMaxValueSourceChanged));

        /// <summary>
        /// Template parts looked up in OnApplyTemplate. Each can be null if the template lacks it,
        /// and SetColorScalePosition and SetMarkerPosition check for that.
        /// </summary>
        private Canvas markerCanvas;
        private FrameworkElement colorScale;
        private FrameworkElement blackMarker;
        private FrameworkElement whiteMarker;
        private FrameworkElement gammaMarker;

        /// <summary>
        /// The source as an ImageData (null for other IImageDataSource types), plus the
        /// subscription to its Minimum and Maximum changes; the subscription is disposed whenever
        /// the source changes.
        /// </summary>
        private ImageData minMaxValueSource;
        private IDisposable minMaxUpdateSubscription;

        /// <summary>
        /// True while a drag writes LowerValue or UpperValue, so the change callbacks do not record
        /// drag results as external values.
        /// </summary>
        private bool updatingPosition;
        /// <summary>
        /// The last LowerValue and UpperValue set from outside the control. The Minimum and Maximum
        /// getters widen the range to include them. Both fields start at 0.
        /// </summary>
        private double lastLowerValueSetExternally;
        private double lastUpperValueSetExternally;
        /// <summary>
        /// Scheduler for the thread that created the control, or null if that thread had no
        /// SynchronizationContext. It is used to apply min/max read results back on that thread.
        /// </summary>
        private readonly TaskScheduler uiScheduler;
        /// <summary>
        /// The marker chosen at mouse-down, and the offset in relative units between the press
        /// point and that marker. Both are kept for the mouse-moves that follow.
        /// </summary>
        private DragMode dragMode;
        private double dragOffset;

        /// <summary>
        /// Which marker a drag moves; None makes a drag do nothing.
        /// </summary>
        private enum DragMode
        {
            None,
            Lower,
            Gamma,
            Upper,
        }

        static ColorBar()
        {
            // Makes the control use the theme style keyed on its own type, and clips anything
            // drawn beyond the control's bounds, such as markers pushed past an edge.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorBar), new FrameworkPropertyMetadata(typeof(ColorBar)));
            ClipToBoundsProperty.OverrideMetadata(typeof(ColorBar), new FrameworkPropertyMetadata(true));
        }

        public ColorBar()
        {
            // Without a context, uiScheduler stays null and a MinMaxValueSource is never
            // subscribed to or read.
            if (SynchronizationContext.Current != null)
            {
                uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            }
        }

        public double LowerValue
        {
            get { return (double) GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        public Color LowerColor
        {
            get { return (Color) GetValue(LowerColorProperty); }
            set { SetValue(LowerColorProperty, value); }
        }

        public double UpperValue
        {
            get { return (double) GetValue(UpperValueProperty); }
            set { SetValue(UpperValueProperty, value); }
        }

        public Color UpperColor
        {
            get { return (Color) GetValue(UpperColorProperty); }
            set { SetValue(UpperColorProperty, value); }
        }

        public IEnumerable<int> DiscreteColors
        {
            get { return (IEnumerable<int>)GetValue(DiscreteColorsProperty); }
            set { SetValue(DiscreteColorsProperty, value); }
        }

        public ColorScaleType ColorScaleType
        {
            get { return (ColorScaleType)GetValue(ColorScaleTypeProperty); }
            set { SetValue(ColorScaleTypeProperty, value); }
        }

        public double Minimum
        {
            // Returns the stored minimum, lowered if needed to the last external LowerValue: a
            // stored 0 with LowerValue set to -10 gives -10. The field starts at 0, so before any
            // external set the result is at most 0.
            get { return Math.Min((double)GetValue(MinimumProperty), lastLowerValueSetExternally); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            // Mirror of Minimum: a stored 1 with UpperValue set externally to 4000 gives 4000.
            // Until an external set happens, the result is at least 0.
            get { return Math.Max((double)GetValue(MaximumProperty), lastUpperValueSetExternally); }
            set { SetValue(MaximumProperty, value); }
        }

        public IImageDataSource MinMaxValueSource
        {
            get { return (IImageDataSource)GetValue(MinMaxValueSourceProperty); }
            set { SetValue(MinMaxValueSourceProperty, value); }
        }

        public double Gamma
        {
            get { return (double) GetValue(GammaProperty); }
            set { SetValue(GammaProperty, value); }
        }

        public Visibility ColorButtonVisibility
        {
            get { return (Visibility) GetValue(ColorButtonVisibilityProperty); }
            set { SetValue(ColorButtonVisibilityProperty, value); }
        }

        public Visibility BlackWhiteMarkerVisible
        {
            get { return (Visibility) GetValue(BlackWhiteMarkerVisibleProperty); }
            set { SetValue(BlackWhiteMarkerVisibleProperty, value); }
        }

        public Visibility GammaMarkerVisible
        {
            get { return (Visibility) GetValue(GammaMarkerVisibleProperty); }
            set { SetValue(GammaMarkerVisibleProperty, value); }
        }

        public ImageSource ColorScaleImage
        {
            get { return (ImageSource)GetValue(ColorScaleImageProperty); }
            private set { this.SetValue(ColorScaleImagePropertyKey, value); }
        }

        /// <summary>
        /// Shared callback for the colours, gamma, discrete colours and scale type. Only a redraw
        /// is done here; positions are handled by ArrangeOverride.
        /// </summary>
        private static void OnColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ColorBar)?.DrawColourScaleImage();
        }

        private static void OnLowerValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorBar colorBar = d as ColorBar;
            // Only values set from outside are remembered. Drag writes happen with
            // updatingPosition set and are skipped, so dragging never widens the range.
            if (!colorBar.updatingPosition)
            {
                colorBar.lastLowerValueSetExternally = (double)e.NewValue;
            }
            // Redraws because the ramp depends on where the markers sit.
            colorBar.DrawColourScaleImage();
        }

        private static void OnUpperValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorBar colorBar = d as ColorBar;
            if (!colorBar.updatingPosition)
            {
                colorBar.lastUpperValueSetExternally = (double)e.NewValue;
            }
            colorBar.DrawColourScaleImage();
        }

        /// <summary>
        /// Re-runs coercion for both value properties against the new bound, then redraws, because
        /// the markers' relative positions have shifted.
        /// </summary>
        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ColorBar)?.CoerceValue(LowerValueProperty);
            (d as ColorBar)?.CoerceValue(UpperValueProperty);
            (d as ColorBar)?.DrawColourScaleImage();
        }

        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ColorBar)?.CoerceValue(LowerValueProperty);
            (d as ColorBar)?.CoerceValue(UpperValueProperty);
            (d as ColorBar)?.DrawColourScaleImage();
        }

        private static void OnMinMaxValueSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Forwards to the overridable instance handler with the old and new sources.
            ColorBar colorBar = (ColorBar)d;

            IImageDataSource oldMinMaxValueSource = (IImageDataSource)e.OldValue,
                     newMinMaxValueSource = colorBar.MinMaxValueSource;
            colorBar.OnMinMaxValueSourceChanged(oldMinMaxValueSource, newMinMaxValueSource);
        }

        protected virtual void OnMinMaxValueSourceChanged(IImageDataSource oldMinMaxValueSource, IImageDataSource newMinMaxValueSource)
        {
            // Drops the subscription to the previous source first, so that source's updates can no
            // longer reach this control.
            if(minMaxUpdateSubscription != null)
            {
                minMaxUpdateSubscription.Dispose();
                minMaxUpdateSubscription = null;
            }

            // Only an ImageData source is watched and read. Other IImageDataSource types still
            // reach the LayerMap and clearing logic below.
            minMaxValueSource = newMinMaxValueSource as ImageData;
            if(newMinMaxValueSource != null)
            {
                // The UI scheduler is needed to bring results back to this thread; without it, the
                // range is left as it is.
                if(uiScheduler != null && minMaxValueSource != null)
                {
                    // Listens for Minimum and Maximum changes through a weak property-changed
                    // observable, throttled with a one-second window, and re-reads both values on
                    // each notification.
                    minMaxUpdateSubscription = WeakObservable.FromWeakPropertyChanged(minMaxValueSource)
                                                                .WherePropertiesAre(new[] { nameof(ImageData.Minimum), nameof(ImageData.Maximum) })
                                                                .ThrottleResponsive(TimeSpan.FromSeconds(1))
                                                                .Subscribe(e => UpdateMinMaxValuesAsync());

                    // An initial read, so the range matches the source without waiting for a
                    // change notification.
                    UpdateMinMaxValuesAsync();
                }

                // A LayerMap gets a fixed 0 to 255 range. The asynchronous read started above
                // completes later on the UI thread, so if the source is also an ImageData, its
                // values are applied after these.
                if(newMinMaxValueSource is LayerMap)
                {
                    Minimum = 0;
                    Maximum = 255;
                }
            }
            else if(oldMinMaxValueSource != null)
            {
                // With the source removed, the local values are cleared, and the range falls back
                // to lower-precedence values such as the registered defaults of 0 and 1.
                ClearValue(MinimumProperty);
                ClearValue(MaximumProperty);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The buttons and canvas are optional; if one is missing, its handlers are simply not
            // attached.
            ButtonBase lowerColorButton = (ButtonBase)GetTemplateChild("PART_LowerColorButton");
            if (lowerColorButton != null)
            {
                lowerColorButton.Click += OnLowerColorClick;
            }

            ButtonBase upperColorButton = (ButtonBase)GetTemplateChild("PART_UpperColorButton");
            if (upperColorButton != null)
            {
                upperColorButton.Click += OnUpperColorClick;
            }

            markerCanvas = (Canvas)GetTemplateChild("PART_MarkerCanvas");
            if (markerCanvas != null)
            {
                // setup pointer event handlers for the image:
                markerCanvas.MouseEnter += ImageControl_MouseEnter;
                markerCanvas.MouseLeave += ImageControl_MouseLeave;
                markerCanvas.MouseDown += ImageControl_MouseDown;
                markerCanvas.MouseMove += ImageControl_MouseMove;
            }

            // PART_ColorScale is the element that SetColorScalePosition sizes and places.
            colorScale = (FrameworkElement)GetTemplateChild("PART_ColorScale");
            blackMarker = (FrameworkElement)GetTemplateChild("PART_BlackMarker");
            gammaMarker = (FrameworkElement)GetTemplateChild("PART_GammaMarker");
            whiteMarker = (FrameworkElement)GetTemplateChild("PART_WhiteMarker");

            // Marker visibility is copied only here. Later changes to the two visibility
            // properties do not reach the markers, although GetDragMode still reads them.
            blackMarker.Visibility = BlackWhiteMarkerVisible;
            gammaMarker.Visibility = GammaMarkerVisible;
            whiteMarker.Visibility = BlackWhiteMarkerVisible;
        }

        /// <summary>
        /// Shows the picker seeded with the current colour. Setting LowerColor redraws the ramp
        /// through its change callback before ColorChanged is raised.
        /// </summary>
        private void OnLowerColorClick(object sender, RoutedEventArgs e)
        {
            LowerColor = ShowColorPicker(LowerColor);
            RaiseEvent(new RoutedEventArgs(ColorChangedEvent));
        }

        private void OnUpperColorClick(object sender, RoutedEventArgs e)
        {
            UpperColor = ShowColorPicker(UpperColor);
            RaiseEvent(new RoutedEventArgs(ColorChangedEvent));
        }

        /// <summary>
        /// Returns the colour the dialog confirms, or the colour passed in if the dialog is
        /// cancelled; in both cases the result is made fully opaque.
        /// </summary>
        private static Color ShowColorPicker(Color color)
        {
            var c = color;

            var dialog = new ColorSelection.ColorDialog {Red = color.R, Green = color.G, Blue = color.B,
                                                         HueValue = ColorSelection.ColorUtilities.GetHueValueForDisplay(color),
                                                         Color = color};
            var res = dialog.ShowDialog();
            // ShowDialog returns bool?, and only an explicit true counts as confirmation.
            if (res == true)
                 c = new Color { R = dialog.Red, G = dialog.Green, B = dialog.Blue };
            // A Color built from R, G and B alone has an alpha of 0, so setting ScA to 1 makes the
            // result opaque. This also applies to a cancelled dialog whose input colour was
            // transparent.
            c.ScA = 1;
            return c;
        }

        /// <summary>
        /// Maps a level to the 0..1 span from Minimum to Maximum: with Minimum 100 and Maximum 300,
        /// level 150 gives 0.25. Levels outside the range give results outside 0..1.
        /// </summary>
        private double LevelToRelativePosition(double level)
        {
            // if min and max are equal, it doesn't matter what we're doing,
            // so let's just return whatever the distance from minimum is.
            if ( Maximum == Minimum )
            {
                return ( level - Minimum );
            }
            return (level - Minimum) / (Maximum - Minimum);
        }

        /// <summary>
        /// The inverse of LevelToRelativePosition for a non-empty range: pos 0.25 with Minimum 100
        /// and Maximum 300 gives 150.
        /// </summary>
        private double RelativePositionToLevel(double pos)
        {
            return pos * (Maximum - Minimum) + Minimum;
        }

        /// <summary>
        /// Given a relative mouse position on the ColorBar, determine which control is being interacted with
        /// </summary>
        /// <param name="relativePosition">Normalized position of mouse:  0.0 = left edge, 1.0 = right edge.</param>
        /// <returns>Which control should be interacted with.</returns>
        private DragMode GetDragMode(double relativePosition)
        {
            // All positions here are relative. For a non-empty range, lowerMapLimit is 0 and
            // upperMapLimit is 1, because Minimum and Maximum map to the ends; when Minimum equals
            // Maximum, both are 0.
            double lower = LowerValuePosition;
            double upper = UpperValuePosition;
            double gamma = GammaPosition;
            double lowerMapLimit = LevelToRelativePosition(Minimum);
            double upperMapLimit = LevelToRelativePosition(Maximum);
            // The midpoint of the bar, used to split clicks when both level markers lie past the
            // ends.
            double midControl = (lowerMapLimit + upperMapLimit) / 2.0;

            // Gamma acts as the default control.  Use Gamma when dragging overlapping
            // controls, when the cursor is between two Markers, and when the markers
            // are passed and there's no other nearby control.

            DragMode mode = (GammaMarkerVisible == Visibility.Visible) ? DragMode.Gamma : DragMode.None;

            // dragOffset is the distance (in relativePosition units) between the
            // the selected control and the current position.  Subtract this from
            // the cursor position to provide a clean drag behavior.
            dragOffset = relativePosition - gamma;

            // Scale mode ignores mouse position.  
            if (BlackWhiteMarkerVisible == Visibility.Visible)
            {
                // Three tests to perform in priority order:
                // 1) If markers are overlapping, select gamma.
                // 2) If mouse is between markers, select gamma.
                // 3) If mouse is nearest a marker, select it.  Else, select gamma.

                // Are markers intermingled?  This includes the case when
                // Black == White (a possible result of DIC).
                if (lower < lowerMapLimit)
                {
                    // Black marker beyond left boundary ( lowerMapLimit )

                    if (gamma < lowerMapLimit || gamma > upperMapLimit)
                    {
                        // Gamma outside map limits

                        if (upper > upperMapLimit)
                        {
                            // Black and White both outside limits ("E" shape)
                            mode = (relativePosition >= midControl) ? DragMode.Upper : DragMode.Lower;
                            // With both markers past the edges, a click takes the marker whose
                            // half of the bar it falls in, and the offset is measured from that
                            // marker.
                            dragOffset = (mode == DragMode.Upper) ? relativePosition - upper : relativePosition - lower;
                        }
                        else
                        {
                            // White inside limits ("[" shape)
                            if (relativePosition <= lowerMapLimit + ((upper - lowerMapLimit) / 2.0))
                            {
                                // Example: with white at 0.6 the split is at 0.3, so a click at
                                // 0.2 takes black and a click at 0.4 takes white. Gamma cannot be
                                // grabbed in this layout.
                                mode = DragMode.Lower;
                                dragOffset = relativePosition - lower;
                            }
                            else
                            {
                                mode = DragMode.Upper;
                                dragOffset = relativePosition - upper;
                            }
                        }
                    }
                    else
                    {
                        // Gamma inside limits

                        if (upper < upperMapLimit)
                        {
                            // White inside limits ("M" shape)
                            if (relativePosition <= lowerMapLimit + ((gamma - lowerMapLimit) / 2.0))
                            {
                                // Between Black and Gamma
                                mode = DragMode.Lower;
                                // Example: with black at -0.1, gamma at 0.3 and white at 0.8,
                                // clicks up to 0.15 take black, clicks from 0.55 take white, and
                                // clicks in between keep the gamma default.
                                dragOffset = relativePosition - lower;
                            }
                            else if (relativePosition >= gamma + ((upper - gamma) / 2.0))
                            {
                                // Between Gamma and White
                                mode = DragMode.Upper;
                                dragOffset = relativePosition - upper;
                            }
                        }
                        else
                        {
                            // White outside limits ("L" shape)
                            if (relativePosition <= lowerMapLimit + ((gamma - lowerMapLimit) / 2.0))
                            {
                                // Same as the case above, except that the white split uses the
                                // right edge, because the white marker lies beyond it.
                                mode = DragMode.Lower;
                                dragOffset = relativePosition - lower;
                            }
                            else if (relativePosition >= gamma + ((upperMapLimit - gamma) / 2.0))
                            {
                                mode = DragMode.Upper;
                                dragOffset = relativePosition - upper;
                            }
                        }
                    }
                }
                else
                {
                    // Black at or inside left edge (lower >= lowerMapLimit)

                    // If Gamma is outside limits, it doesn't matter where
                    // the White marker is: Mouse is either on the Left marker
                    // or Gamma.

                    if (gamma > lowerMapLimit && gamma < upperMapLimit)
                    {
                        // Gamma is inside limits (end result here is three marker are adjacent)

                        if (upper < upperMapLimit)
                        {
                            // With all markers inside, each split lies halfway between
                            // neighbouring markers. Example: black 0.2, gamma 0.4, white 0.8: a
                            // click at 0.25 takes black with dragOffset 0.05, a click at 0.65
                            // takes white, and a click at 0.5 takes gamma with dragOffset 0.1.
                            if (relativePosition <= lower + ((gamma - lower) / 2.0))
                            {
                                mode = DragMode.Lower;
                                dragOffset = relativePosition - lower;
                            }
                            else if (relativePosition >= gamma + ((upper - gamma) / 2.0))
                            {
                                mode = DragMode.Upper;
                                dragOffset = relativePosition - upper;
                            }
                        }
                        else
                        {
                            // White is at or past the right edge, so the white split is halfway
                            // from gamma to the edge rather than to the marker.
                            if (relativePosition <= lower + ((gamma - lower) / 2.0))
                            {
                                mode = DragMode.Lower;
                                dragOffset = relativePosition - lower;
                            }
                            else if (relativePosition >= gamma + ((upperMapLimit - gamma) / 2.0))
                            {
                                mode = DragMode.Upper;
                                dragOffset = relativePosition - upper;
                            }
                        }
                    }   // Gamma inside left/right boundaries
                    else if (upper > upperMapLimit)
                    {
                        // Both White and Gamma outside limits (if both Gamma and
                        // White are outside map limits, they both must be outside
                        // the same limit):

                        // Gamma = left && White > right
                        if (relativePosition <= (lower + upperMapLimit)/2.0)
                        {
                            // Splits halfway between the black marker and the right edge;
                            // everything to the right of that point goes to white.
                            mode = DragMode.Lower;
                            dragOffset = relativePosition - lower;
                        }
                        else
                        {
                            mode = DragMode.Upper;
                            dragOffset = relativePosition - upper;
                        }
                    }

                    // If Gamma > right edge and White < left edge, Gamma is current and nothing needs
                    // to be done.
                }
            }   // Two markers

            // If no branch picks a marker, dragOffset keeps its distance to gamma, and the mode is
            // None when the gamma marker is hidden.
            return mode;
        }

        /// <summary>
        /// Handle MouseDown events for the image.
        /// They're used to determine which control should take mouse events.
        /// </summary>
        /// <param name="sender">The view sending the event.</param>
        /// <param name="e">MouseButtonEventArgs.</param>
        private void ImageControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Relative position: 0 at the canvas's left edge and 1 at its right edge; for example,
            // x = 150 on a 600-wide canvas gives 0.25.
            Point p = e.GetPosition(markerCanvas);
            double relativePosition = p.X / markerCanvas.ActualWidth;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The marker is chosen once per press, and the mouse-moves that follow keep moving
                // it even when the pointer passes another marker.
                dragMode = GetDragMode(relativePosition);

                // capture mouse so we can drag
                markerCanvas.CaptureMouse();
            }
        }

        /// <summary>
        /// Handle MouseMove events for the image
        /// </summary>
        /// <param name="sender">The view sending the event.</param>
        /// <param name="e">MouseEventArgs.</param>
        private void ImageControl_MouseMove(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(markerCanvas);
            double relativePosition = p.X / markerCanvas.ActualWidth;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Subtracting the press offset moves the marker by the pointer's travel instead of
                // snapping it to the pointer. The result is clamped to 0..1 before the position
                // setter converts it to a level.
                relativePosition -= dragOffset;
                switch (dragMode)
                {
                    case DragMode.Lower:
                        LowerValuePosition = LimitValueToControlRange(relativePosition);
                        break;
                    case DragMode.Upper:
                        UpperValuePosition = LimitValueToControlRange(relativePosition);
                        break;
                    case DragMode.Gamma:
                        GammaPosition = LimitValueToControlRange(relativePosition);
                        break;
                }
            }
            else
            {
                // Without the button pressed, this gives hover feedback only: the cursor shows
                // which marker a press would take, and any leftover capture is released.
                SetCursor(relativePosition);
                markerCanvas.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Handle MouseEnter events for the image -- always set the mouse cursor
        /// </summary>
        /// <param name="sender">The view sending the event.</param>
        /// <param name="e">MouseEventArgs.</param>
        private void ImageControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Shows the hover cursor as soon as the pointer enters.
            Point p = e.GetPosition(markerCanvas);
            SetCursor(p.X / markerCanvas.ActualWidth);
        }

        /// <summary>
        /// Given a relative cursor position for the image, set the cursor shape
        /// to indicate which control will be changed if the user drags.
        /// </summary>
        /// <param name="relativePosition">The relative cursors position.</param>
        private void SetCursor(double relativePosition)
        {
            // GetDragMode also overwrites dragOffset, which is harmless here because hover only
            // happens with the button up. Mouse.OverrideCursor applies to the whole application,
            // so MouseLeave must reset it to null.
            switch (GetDragMode(relativePosition))
            {
                case DragMode.None:
                    Mouse.OverrideCursor = null;
                    break;
                case DragMode.Lower:
                    Mouse.OverrideCursor = Cursors.BlackLevel;
                    break;
                case DragMode.Gamma:
                    Mouse.OverrideCursor = Cursors.Gamma;
                    break;
                case DragMode.Upper:
                    Mouse.OverrideCursor = Cursors.WhiteLevel;
                    break;
            }
        }

        /// <summary>
        /// Handle MouseLeave events for the image -- always reset the mouse back to its default cursor
        /// </summary>
        /// <param name="sender">The view sending the event.</param>
        /// <param name="e">MouseEventArgs.</param>
        private void ImageControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
            markerCanvas.ReleaseMouseCapture();
        }

        /// <summary>
        /// The scale and markers are placed after the base arrange because their positions use the
        /// canvas's ActualWidth and ActualHeight. AffectsArrange on the value properties brings the
        /// control back here after each change.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size size = base.ArrangeOverride(arrangeBounds);

            SetColorScalePosition();
            SetMarkerPosition(blackMarker, LowerValuePosition);
            SetMarkerPosition(gammaMarker, GammaPosition);
            SetMarkerPosition(whiteMarker, UpperValuePosition);

            return size;
        }

        /// <summary>
        /// Set the bounds of the graphic showing the color scale.
        /// </summary>
        private void SetColorScalePosition()
        {
            if (colorScale == null || markerCanvas == null)
            {
                return;
            }

            // The scale fills the canvas height. Horizontally, it spans the full width for
            // Default, or only the stretch between the markers for Discrete.
            colorScale.Height = markerCanvas.ActualHeight;
            Canvas.SetTop(colorScale, 0.0);

            switch (ColorScaleType)
            {
                case ColorScaleType.Default:
                    colorScale.Width = markerCanvas.ActualWidth;
                    Canvas.SetLeft(colorScale, 0.0);
                    break;
                case ColorScaleType.Discrete:
                    double left = LowerValuePosition;
                    double right = UpperValuePosition;
                    // Example: markers at 0.2 and 0.7 on a 500-wide canvas give a left of 100 and
                    // a width of 250.
                    colorScale.Width = (right - left) * markerCanvas.ActualWidth;
                    Canvas.SetLeft(colorScale, left * markerCanvas.ActualWidth);
                    break;
            }
        }

        private void SetMarkerPosition(FrameworkElement marker, double relativePosition)
        {
            if (marker == null || markerCanvas == null)
            {
                return;
            }

            // If we offset the markers, the drag behavior shifts, so don't
            // offset them unless the drag operation changes to track the
            // marker's edge.

            double horizontalCenter = relativePosition * markerCanvas.ActualWidth;
            // Places the marker's left edge at the value and its bottom on the canvas's bottom
            // edge.
            Canvas.SetLeft(marker, horizontalCenter - 0);
            Canvas.SetTop(marker, markerCanvas.ActualHeight - marker.ActualHeight);
        }

        /// <summary>
        /// The relative position of LowerValue. The setter keeps black at least 0.01 left of white:
        /// with white at 0.6, a request of 0.7 becomes 0.59.
        /// </summary>
        private double LowerValuePosition
        {
            get { return LevelToRelativePosition( LowerValue); }
            set
            {
                if (value >= UpperValuePosition)
                {
                    value = UpperValuePosition - 0.01;
                }

                // The flag brackets the write so that OnLowerValuePropertyChanged treats it as a
                // drag, not as an external value.
                updatingPosition = true;
                LowerValue = RelativePositionToLevel(value);
                updatingPosition = false;

                // Raised on every set, including when the value was adjusted or did not change.
                RaiseEvent(new RoutedEventArgs(LevelsChangedEvent));
            }
        }

        /// <summary>
        /// Mirror of LowerValuePosition: white stays at least 0.01 right of black, so with black at
        /// 0.4 a request of 0.3 becomes 0.41.
        /// </summary>
        private double UpperValuePosition
        {
            get { return LevelToRelativePosition(UpperValue); }
            set
            {
                if (value <= LowerValuePosition)
                {
                    value = LowerValuePosition + 0.01;
                }

                updatingPosition = true;
                UpperValue = RelativePositionToLevel(value);
                updatingPosition = false;

                RaiseEvent(new RoutedEventArgs(LevelsChangedEvent));
            }
        }

        /// <summary>
        /// Get/Set GammaPosition for ColorBar.  This is a relative position on the bar.
        /// If GammaPosition is outside the black and white markers, it
        /// is coerced to just inside them.
        /// </summary>
        private double GammaPosition
        {
            // The gamma marker sits where the ramp reaches half brightness: 0.5^(1/Gamma) of the
            // way from black to white, because DrawDefaultColourScaleImage raises that fraction to
            // Gamma and gets 0.5. Example: Gamma 2, black 0.2, white 0.6 gives 0.707 × 0.4 + 0.2 ≈
            // 0.483.
            get
            {
                double normalizedGamma = Math.Exp(Math.Log(0.5) / Gamma);
                double bpos = LowerValuePosition;
                double wpos = UpperValuePosition;

                return normalizedGamma * (wpos - bpos) + bpos;
            }
            set
            {
                // Cap gamma at the black and white markers:
                double bpos = LowerValuePosition;
                double wpos = UpperValuePosition;
                double LowerBound = bpos;
                double UpperBound = wpos;

                // Example: with black at 0.2 and white at 0.6, a request of 0.1 becomes 0.2001 and
                // a request of 0.7 becomes 0.5999.
                if (value <= LowerBound)
                {
                    value = LowerBound + 0.0001;
                }
                if (value >= UpperBound)
                {
                    value = UpperBound - 0.0001;
                }

                double normValue;
                // If the markers are closer than the two nudges, the clamps push the value past
                // black and no ratio lies between them; Gamma's own ratio is used instead, so
                // Gamma keeps its value and no division by zero occurs.
                if (wpos - bpos < 0.0002)
                {
                    normValue = Math.Exp(Math.Log(0.5) / Gamma);
                }
                else
                {
                    // The fraction of the way from black to white. Example: 0.4 with black at 0.2
                    // and white at 0.6 gives 0.5, so Gamma becomes 1, a linear ramp.
                    normValue = (value - bpos) / (wpos - bpos);
                }

                // Inverse of the getter: normValue 0.25 gives Gamma 0.5. The clamps above keep
                // normValue strictly between 0 and 1 when the markers are further apart, so the
                // logarithm stays finite and positive.
                Gamma = (Math.Log(0.5f, normValue));
                // Setting Gamma redraws the ramp through its change callback and schedules a
                // re-arrange for the marker, both before LevelsChanged is raised.
                RaiseEvent(new RoutedEventArgs(LevelsChangedEvent));
            }
        }

        /// <summary>
        /// Draw the color scale, which gives visual feedback to the user
        /// about how their sliders are configured.
        /// </summary>
        private void DrawColourScaleImage()
        {
            // Any other ColorScaleType leaves the current image unchanged.
            switch (ColorScaleType)
            {
                case ColorScaleType.Default:
                    DrawDefaultColourScaleImage();
                    break;
                case ColorScaleType.Discrete:
                    DrawDiscreteColourScaleImage();
                    break;
            }
        }

        private void DrawDefaultColourScaleImage()
        {
            // The ramp is 256 pixels wide for the whole bar and one row high; pixel i stands for
            // relative position i/256.
            int width = 256;
            int[] pixels = new int[width];

            int lengthR = 255, lengthG = 255, lengthB = 255;
            int baseR = 0, baseG = 0, baseB = 0;
            baseR = LowerColor.R;
            baseG = LowerColor.G;
            baseB = LowerColor.B;

            // The per-channel span from the lower colour to the upper colour. It is negative when
            // the upper channel is darker, and then the ramp runs downwards.
            lengthR = UpperColor.R - baseR;
            lengthG = UpperColor.G - baseG;
            lengthB = UpperColor.B - baseB;

            double left = LowerValuePosition;
            double right = UpperValuePosition;

            for (int i = 0; i < width; i++)
            {
                double value = 0;
                // Pixels left of the black marker take the lower colour, pixels right of white
                // take the upper colour, and between them a 0..1 ramp is shaped by Gamma. Example:
                // black 0.25, white 0.75, Gamma 0.5, pixel 128: 0.5 becomes 0.5 on the ramp, then
                // 0.707, so on a black-to-white scale red becomes 180.
                double brightness = (double)i / width;

                if (brightness < left)
                {
                    value = 0.0;
                }
                else if (brightness > right)
                {
                    value = 1.0;
                }
                else 
                {
                    value = (brightness - left) / (right - left);
                }
                value = Math.Pow(value, Gamma);
                int red, green, blue;
                red = baseR + (int)(value * lengthR);
                green = baseG + (int)(value * lengthG);
                blue = baseB + (int)(value * lengthB);
                // Bgr32 stores blue in the low byte, then green, then red; the top byte is
                // ignored.
                pixels[i] = blue | green << 8 | red << 16;
            }
            // Uses default scaling for the smooth ramp; the discrete scale switches to
            // nearest-neighbour instead. The setting is made on the control itself.
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.Unspecified);
            // The stride is width × 4 bytes, one int per pixel, at 96 dpi.
            ColorScaleImage = BitmapSource.Create(width, 1, 96, 96, PixelFormats.Bgr32, null, pixels, width * 4);
        }

        private void DrawDiscreteColourScaleImage()
        {
            var colorChoices = DiscreteColors;
            if (colorChoices != null)
            {
                // Materialised once so the sequence is enumerated only a single time.
                var colors = colorChoices.ToList();
                if (colors.Count > 0)
                {
                    int count = colors.Count;
                    int[] pixels = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        // Each int is taken as ARGB, and the alpha byte is dropped when the colour
                        // is packed into Bgr32.
                        var col = System.Drawing.Color.FromArgb(colors[i]);
                        pixels[i] = col.B | col.G << 8 | col.R << 16;
                    }
                    // Nearest-neighbour scaling keeps each colour a hard-edged block when the
                    // image, one pixel per colour, is enlarged.
                    RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);
                    ColorScaleImage = BitmapSource.Create(count, 1, 96, 96, PixelFormats.Bgr32, null, pixels, count * 4);
                    return;
                }
            }

            // A null or empty list clears the image.
            ColorScaleImage = null;
        }

        /// <summary>
        /// Reads the source's Minimum and Maximum on a pool thread, then applies them on the UI
        /// thread through uiScheduler.
        /// </summary>
        private void UpdateMinMaxValuesAsync()
        {
            // A local copy, so a source swap during the read does not change which object is read.
            var localMinMaxSource = minMaxValueSource;
            if(localMinMaxSource != null)
            {
                // These are the fallbacks. The continuation runs however the read ends, so a
                // failed read sets the range to 0..1, or keeps the newly read minimum if only
                // Maximum throws.
                double minimum = 0.0,
                       maximum = 1.0;

                Task.Factory.StartNew(() => {
                    try
                    {
                        minimum = localMinMaxSource.Minimum;
                        maximum = localMinMaxSource.Maximum;
                    }
                    catch(ObjectDisposedException) { /* The object may have be disposed, so silently ignore it */ }
                    catch(Exception ex)
                    {
                        Log.Error("Failed to retrieve image Minimum or Maximum.", ex);
                    }
                }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default)
                .ContinueWith(t => {
                    // Runs on uiScheduler because dependency properties must be set on the
                    // control's thread. Each set re-coerces the values and redraws through
                    // OnMinimumChanged and OnMaximumChanged.
                    Minimum = minimum;
                    Maximum = maximum;
                }, uiScheduler);
            }
        }

        /// <summary>
        /// Convert a value to an in-range value.  If providing
        /// a change in bounds is not possible, return a small
        /// bit inside the valid range.
        /// </summary>
        /// <param name="pendingValue">Some value that may be outside range.</param>
        /// <returns>A value that is within range if at all possible.</returns>
        private static double LimitValueToControlRange(double pendingValue)
        {
            // Clamps to the 0..1 bar: 1.3 gives 1.0 and -0.2 gives 0.0. The position setters can
            // still move the result slightly outside this range when they keep the markers apart.
            return (Math.Max(0.0, Math.Min(pendingValue, 1.0)));
        }
    }
}
