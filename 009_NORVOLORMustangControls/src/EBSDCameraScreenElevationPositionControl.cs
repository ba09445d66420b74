/*
 * Draws the vertical position of a camera screen against an elevation scale, using two named
 * template parts: a canvas for the icons and a grid for the scale bar. Public elevation, size and
 * tick inputs are dependency properties whose change callbacks call CoerceValue on derived
 * read-only properties. Each coerce callback ignores the value it receives and recomputes the
 * result from the current inputs and the parts' actual sizes. The parts are looked up in OnLoaded,
 * and every later size change re-runs the same two-step coercion. Icon sizes are computed before
 * positions, because positions read the sizes back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// The applied template must provide a Canvas named PART_ScreenElevationCanvas and a Grid named
    /// PART_ScreenElevationScaleBar. Until both are found, every size-dependent result falls back
    /// to zero or to the incoming value.
    /// </summary>
    public class EBSDCameraScreenElevationPositionControl : Control
    {
        #region Consts.

        /// <summary>
        /// Step in elevation units used when AutoScaleAxes searches for a tick spacing. Candidate
        /// spacings are 5, 10, 15 and so on, until enough ticks cover the range.
        /// </summary>
        private const double ElevationScaleBarAutoInterval = 5;
        /// <summary>
        /// Minimum pixel spacing between ticks in auto-scale mode. For example, a 400-pixel scale
        /// bar allows at most 400 / 50 = 8 ticks.
        /// </summary>
        private const double DisplayTickSeparationPixels = 50;

        /// <summary>
        /// Template part names that InitializeMembers looks up with GetTemplateChild. Renaming
        /// either one here or in the template leaves the control unwired.
        /// </summary>
        private const string ScreenElevationCanvasName = "PART_ScreenElevationCanvas";
        private const string ScreenElevationScaleBarGridName = "PART_ScreenElevationScaleBar";

        #endregion

        #region Private Members.

        /// <summary>
        /// Both part fields stay null until OnLoaded finds them. Every helper reads them with ?.
        /// and treats null as "size unknown".
        /// </summary>
        private Canvas screenElevationCanvas;
        private Grid elevationScaleBarGrid;

        #endregion

        #region Public Properties.

        /// <summary>
        /// A change only re-coerces CurrentScreenPosition, which is the icon drawn for this
        /// elevation.
        /// </summary>
        public static readonly DependencyProperty CurrentElevationProperty = DependencyProperty.Register(
           "CurrentElevation", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
           new FrameworkPropertyMetadata((double)0,
           FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(CurrentElevationChanged)));

        public double CurrentElevation
        {
            get { return (double)GetValue(CurrentElevationProperty); }
            set { SetValue(CurrentElevationProperty, value); }
        }

        /// <summary>
        /// Both elevation limits share one callback. The range Maximum minus Minimum drives every
        /// pixel conversion, and any range of zero or less makes the conversions keep their
        /// fallback values.
        /// </summary>
        public static readonly DependencyProperty MaximumElevationProperty = DependencyProperty.Register(
           "MaximumElevation", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
           new FrameworkPropertyMetadata(20.0,
           FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ElevationLimitsChangedCallback)));

        public double MaximumElevation
        {
            get { return (double)GetValue(MaximumElevationProperty); }
            set { SetValue(MaximumElevationProperty, value); }
        }

        public static readonly DependencyProperty MinimumElevationProperty = DependencyProperty.Register(
           "MinimumElevation", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
           new FrameworkPropertyMetadata(-20.0,
           FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ElevationLimitsChangedCallback)));

        public double MinimumElevation
        {
            get { return (double)GetValue(MinimumElevationProperty); }
            set { SetValue(MinimumElevationProperty, value); }
        }

        /// <summary>
        /// Elevation placed by CenterScreenPosition. Changing it re-coerces only that point;
        /// CenterLinePosition is refreshed only by the batch in CoerceControlPositions.
        /// </summary>
        public static readonly DependencyProperty CenterScreenElevationProperty = DependencyProperty.Register(
           "CenterScreenElevation", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
           new FrameworkPropertyMetadata((double)0, new PropertyChangedCallback(CenterScreenElevationChangedCallback)));

        public double CenterScreenElevation
        {
            get { return (double)GetValue(CenterScreenElevationProperty); }
            set { SetValue(CenterScreenElevationProperty, value); }
        }

        /// <summary>
        /// Elevation of the pattern marker. A change re-coerces EBSDPatternPosition, which is
        /// centred on the icon width rather than on the screen size.
        /// </summary>
        public static readonly DependencyProperty EBSDPatternElevationProperty = DependencyProperty.Register(
           "EBSDPatternElevation", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
           new FrameworkPropertyMetadata((double)0, new PropertyChangedCallback(EBSDPatternElevationChangedCallback)));

        public double EBSDPatternElevation
        {
            get { return (double)GetValue(EBSDPatternElevationProperty); }
            set { SetValue(EBSDPatternElevationProperty, value); }
        }

        /// <summary>
        /// Physical screen width in the same units as the height. It feeds only the ScreenWidth
        /// pixel conversion.
        /// </summary>
        public static readonly DependencyProperty ScreenWidthmmProperty = DependencyProperty.Register(
           "ScreenWidthmm", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
           new FrameworkPropertyMetadata((double)4,
           FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ScreenWidthmmChangedCallback)));

        public double ScreenWidthmm
        {
            get { return (double)GetValue(ScreenWidthmmProperty); }
            set { SetValue(ScreenWidthmmProperty, value); }
        }

        /// <summary>
        /// Physical screen height. Besides the pixel height, it divides the elevation limits in the
        /// screen-units properties, so a value of zero or less leaves those at their previous
        /// values.
        /// </summary>
        public static readonly DependencyProperty ScreenHeightmmProperty = DependencyProperty.Register(
            "ScreenHeightmm", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
            new FrameworkPropertyMetadata((double)3,
            FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ScreenHeightmmChangedCallback)));

        public double ScreenHeightmm
        {
            get { return (double)GetValue(ScreenHeightmmProperty); }
            set { SetValue(ScreenHeightmmProperty, value); }
        }

        /// <summary>
        /// Pixel height of the screen icon, derived by CoerceScreenHeight. When the coerced value
        /// changes, the callback keeps HalfScreenHeight at half of it, and the vertical position
        /// conversion then reads that half.
        /// </summary>
        public static readonly DependencyProperty ScreenHeightProperty = DependencyProperty.Register(
            "ScreenHeight", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
            new FrameworkPropertyMetadata((double)0,
            FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ScreenHeightChangedCallback),
            new CoerceValueCallback(CoerceScreenHeight)));

        /// <summary>
        /// Pixel width of the screen icon. It has no change callback, so it is only read during the
        /// position offset.
        /// </summary>
        public static readonly DependencyProperty ScreenWidthProperty = DependencyProperty.Register(
            "ScreenWidth", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
            new FrameworkPropertyMetadata((double)0,
            FrameworkPropertyMetadataOptions.AffectsRender, null,
            new CoerceValueCallback(CoerceScreenWidth)));

        /// <summary>
        /// Size of the pattern marker. A change re-coerces EBSDPatternPosition so the marker stays
        /// centred on its point.
        /// </summary>
        public static readonly DependencyProperty EBSDIconWidthProperty = DependencyProperty.Register(
            "EBSDIconWidth", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
            new FrameworkPropertyMetadata((double)20,
            FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(EBSDIconWidthChangedCallback)));

        public double ScreenHeight
        {
            get { return (double)GetValue(ScreenHeightProperty); }
            private set { SetValue(ScreenHeightProperty, value); }
        }

        public double ScreenWidth
        {
            get { return (double)GetValue(ScreenWidthProperty); }
            private set { SetValue(ScreenWidthProperty, value); }
        }

        /// <summary>
        /// Top-left corner for the centre screen icon. Whatever is assigned, the coerce callback
        /// recomputes it from CenterScreenElevation.
        /// </summary>
        public static readonly DependencyProperty CenterScreenPositionProperty = DependencyProperty.Register(
            "CenterScreenPosition", typeof(Point), typeof(EBSDCameraScreenElevationPositionControl),
            new FrameworkPropertyMetadata(new Point(),
            FrameworkPropertyMetadataOptions.AffectsRender, null, new CoerceValueCallback(CoerceCenterScreenPosition)));

        public Point CenterScreenPosition
        {
            get { return (Point)GetValue(CenterScreenPositionProperty); }
            set { SetValue(CenterScreenPositionProperty, value); }
        }

        /// <summary>
        /// Top-left corner for the icon at CurrentElevation. It has only a private setter, and its
        /// value always comes from coercion.
        /// </summary>
        public static readonly DependencyProperty CurrentScreenPositionProperty = DependencyProperty.Register(
           "CurrentScreenPosition", typeof(Point), typeof(EBSDCameraScreenElevationPositionControl),
           new FrameworkPropertyMetadata(new Point(),
           FrameworkPropertyMetadataOptions.AffectsRender, null, new CoerceValueCallback(CoerceCurrentScreenPosition)));

        public Point CurrentScreenPosition
        {
            get { return (Point)GetValue(CurrentScreenPositionProperty); }
            private set { SetValue(CurrentScreenPositionProperty, value); }
        }

        /// <summary>
        /// Top-left corner of the pattern marker, offset by half of EBSDIconWidth in both
        /// directions.
        /// </summary>
        public static readonly DependencyProperty EBSDPatternPositionProperty = DependencyProperty.Register(
           "EBSDPatternPosition", typeof(Point), typeof(EBSDCameraScreenElevationPositionControl),
           new FrameworkPropertyMetadata(new Point(),
           FrameworkPropertyMetadataOptions.AffectsRender, null, new CoerceValueCallback(CoerceEBSDPatternPosition)));

        public Point EBSDPatternPosition
        {
            get { return (Point)GetValue(EBSDPatternPositionProperty); }
            private set { SetValue(EBSDPatternPositionProperty, value); }
        }

        public static readonly DependencyProperty MainBrushProperty = DependencyProperty.Register(
            "MainBrush", typeof(Brush), typeof(EBSDCameraScreenElevationPositionControl),
            new FrameworkPropertyMetadata(Brushes.Black,
            FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush MainBrush
        {
            get { return (Brush)GetValue(MainBrushProperty); }
            set { SetValue(MainBrushProperty, value); }
        }

        /// <summary>
        /// Maximum elevation divided by ScreenHeightmm. The manual screen-units tick spacing takes
        /// its range from this pair.
        /// </summary>
        public static readonly DependencyProperty MaximumElevationScreenUnitsProperty = DependencyProperty.Register(
           "MaximumElevationScreenUnits", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
           new FrameworkPropertyMetadata(0.0,
           FrameworkPropertyMetadataOptions.AffectsRender, null, new CoerceValueCallback(CoerceMaximumElevationScreenUnits)));

        public double MaximumElevationScreenUnits
        {
            get { return (double)GetValue(MaximumElevationScreenUnitsProperty); }
            private set { SetValue(MaximumElevationScreenUnitsProperty, value); }
        }

        /// <summary>
        /// Minimum elevation divided by ScreenHeightmm. With the defaults, -20 / 3 gives about
        /// -6.667, and the maximum gives about 6.667.
        /// </summary>
        public static readonly DependencyProperty MinimumElevationScreenUnitsProperty = DependencyProperty.Register(
            "MinimumElevationScreenUnits", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
            new FrameworkPropertyMetadata(0.0,
            FrameworkPropertyMetadataOptions.AffectsRender, null, new CoerceValueCallback(CoerceMinimumElevationScreenUnits)));

        public double MinimumElevationScreenUnits
        {
            get { return (double)GetValue(MinimumElevationScreenUnitsProperty); }
            private set { SetValue(MinimumElevationScreenUnitsProperty, value); }
        }

        public double EBSDIconWidth
        {
            get { return (double)GetValue(EBSDIconWidthProperty); }
            set { SetValue(EBSDIconWidthProperty, value); }
        }

        /// <summary>
        /// Tick count used only when AutoScaleAxes is false. A change re-coerces the elevation tick
        /// spacing to range divided by count.
        /// </summary>
        public static readonly DependencyProperty NumberOfElevationScaleBarTicksProperty = DependencyProperty.Register(
           "NumberOfElevationScaleBarTicks", typeof(int), typeof(EBSDCameraScreenElevationPositionControl),
           new FrameworkPropertyMetadata(5,
           new PropertyChangedCallback(NumberOfElevationScaleBarTicksChanged)));

        public int NumberOfElevationScaleBarTicks
        {
            get { return (int)GetValue(NumberOfElevationScaleBarTicksProperty); }
            set { SetValue(NumberOfElevationScaleBarTicksProperty, value); }
        }

        /// <summary>
        /// Tick count for the screen-units scale, used only in manual mode. Values of zero or less
        /// leave the current spacing unchanged.
        /// </summary>
        public static readonly DependencyProperty NumberOfScreenUnitsScaleBarTicksProperty = DependencyProperty.Register(
            "NumberOfScreenUnitsScaleBarTicks", typeof(int), typeof(EBSDCameraScreenElevationPositionControl),
            new FrameworkPropertyMetadata(5,
            new PropertyChangedCallback(NumberOfScreenUnitsScaleBarTicksChanged)));

        public int NumberOfScreenUnitsScaleBarTicks
        {
            get { return (int)GetValue(NumberOfScreenUnitsScaleBarTicksProperty); }
            set { SetValue(NumberOfScreenUnitsScaleBarTicksProperty, value); }
        }

        /// <summary>
        /// Spacing of elevation ticks. The callback replaces any assigned value whenever the range
        /// and the count (or the bar height in auto mode) are positive.
        /// </summary>
        public static readonly DependencyProperty ElevationScaleBarTickSeparationProperty = DependencyProperty.Register(
           "ElevationScaleBarTickSeparation", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
           new FrameworkPropertyMetadata(1.0, null, new CoerceValueCallback(CoerceElevationScaleBarTickSeparation)));

        public double ElevationScaleBarTickSeparation
        {
            get { return (double)GetValue(ElevationScaleBarTickSeparationProperty); }
            set { SetValue(ElevationScaleBarTickSeparationProperty, value); }
        }

        /// <summary>
        /// Spacing of screen-unit ticks. In auto mode it is derived from
        /// ElevationScaleBarTickSeparation, so it must be coerced after that property.
        /// </summary>
        public static readonly DependencyProperty ScreenUnitsScaleBarTickSeparationProperty = DependencyProperty.Register(
            "ScreenUnitsScaleBarTickSeparation", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
            new PropertyMetadata(1.0, null, new CoerceValueCallback(CoerceScreenUnitsScaleBarTickSeparation)));

        public double ScreenUnitsScaleBarTickSeparation
        {
            get { return (double)GetValue(ScreenUnitsScaleBarTickSeparationProperty); }
            set { SetValue(ScreenUnitsScaleBarTickSeparationProperty, value); }
        }

        /// <summary>
        /// Vertical pixel position of CenterScreenElevation, without the icon-size offset applied
        /// to CenterScreenPosition.
        /// </summary>
        public static readonly DependencyProperty CenterLinePositionProperty = DependencyProperty.Register(
             "CenterLinePosition", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
             new FrameworkPropertyMetadata(0.0, null, new CoerceValueCallback(CoerceCenterLinePosition)));

        public double CenterLinePosition
        {
            get { return (double)GetValue(CenterLinePositionProperty); }
            private set { SetValue(CenterLinePositionProperty, value); }
        }

        /// <summary>
        /// Switches both tick spacings between pixel-driven automatic values and the fixed tick
        /// counts, and re-coerces both when toggled.
        /// </summary>
        public static readonly DependencyProperty AutoScaleAxesProperty = DependencyProperty.Register(
            "AutoScaleAxes", typeof(bool), typeof(EBSDCameraScreenElevationPositionControl),
            new FrameworkPropertyMetadata(false,
            FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(AutoScaleAxesChanged)));

        public bool AutoScaleAxes
        {
            get { return (bool)GetValue(AutoScaleAxesProperty); }
            set { SetValue(AutoScaleAxesProperty, value); }
        }

        /// <summary>
        /// Kept at half of ScreenHeight by ScreenHeightChangedCallback. It is added to every
        /// vertical position, so that value has to be current before positions are coerced.
        /// </summary>
        public static readonly DependencyProperty HalfScreenHeightProperty = DependencyProperty.Register(
            "HalfScreenHeight", typeof(double), typeof(EBSDCameraScreenElevationPositionControl),
            new FrameworkPropertyMetadata((double)0,
            FrameworkPropertyMetadataOptions.AffectsRender));

        public double HalfScreenHeight
        {
            get { return (double)GetValue(HalfScreenHeightProperty); }
            set { SetValue(HalfScreenHeightProperty, value); }
        }

        /// <summary>
        /// Standard .NET numeric format string. The default "F1" gives one decimal place.
        /// </summary>
        public static readonly DependencyProperty LabelFormatProperty = DependencyProperty.Register(
            "LabelFormat", typeof(string), typeof(EBSDCameraScreenElevationPositionControl),
            new FrameworkPropertyMetadata("F1"));

        public string LabelFormat
        {
            get { return (string)GetValue(LabelFormatProperty); }
            set { SetValue(LabelFormatProperty, value); }
        }

        #endregion

        #region Constructor.

        /// <summary>
        /// Points DefaultStyleKey at this type so that the theme style supplying the named template
        /// parts is applied.
        /// </summary>
        static EBSDCameraScreenElevationPositionControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EBSDCameraScreenElevationPositionControl),
                new FrameworkPropertyMetadata(typeof(EBSDCameraScreenElevationPositionControl)));
        }

        /// <summary>
        /// The parts cannot be found before the template is applied, so their lookup and size
        /// subscriptions are deferred to Loaded and undone on Unloaded.
        /// </summary>
        public EBSDCameraScreenElevationPositionControl()
        {
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.Unloaded += new RoutedEventHandler(OnUnloaded);
        }

        #endregion

        #region Coerce Callbacks.

        /// <summary>
        /// Ignores the assigned value and places the icon centred on CenterScreenElevation, via
        /// GetScreenIconDisplayPosition.
        /// </summary>
        private static object CoerceCenterScreenPosition(DependencyObject obj, object value)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;

            return GetScreenIconDisplayPosition(cameraControl, cameraControl.CenterScreenElevation);
        }

        private static object CoerceCurrentScreenPosition(DependencyObject obj, object value)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;

            return GetScreenIconDisplayPosition(cameraControl, cameraControl.CurrentElevation);
        }

        /// <summary>
        /// Same layout as the screen icons, but centred by EBSDIconWidth. For example, with a
        /// canvas 300 wide, a vertical position of 215 and an icon width of 20, the result is (140,
        /// 205). The X coordinate stays -10 if the canvas is not loaded yet.
        /// </summary>
        private static object CoerceEBSDPatternPosition(DependencyObject obj, object value)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            var elevation = cameraControl.EBSDPatternElevation;

            double midDisplayWidth = 0;
            var canvasWidth = cameraControl.screenElevationCanvas?.ActualWidth;
            if (canvasWidth != null)
            {
                midDisplayWidth = (double)canvasWidth * 0.5;
            }

            var verticalDisplayPosition = ConvertElevationToVerticalDisplayPosition(cameraControl, elevation);

            var halfIconWidth = -0.5 * cameraControl.EBSDIconWidth;
            return new Point(midDisplayWidth + halfIconWidth, verticalDisplayPosition + halfIconWidth);
        }

        /// <summary>
        /// Divides only when ScreenHeightmm is positive; otherwise it returns the incoming value
        /// unchanged. With the defaults, 20 / 3 gives about 6.667.
        /// </summary>
        private static object CoerceMaximumElevationScreenUnits(DependencyObject obj, object value)
        {
            var coercedValue = (double)value;
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            var maxElevation = cameraControl.MaximumElevation;
            var screenHeight = cameraControl.ScreenHeightmm;

            if (screenHeight > 0)
            {
                coercedValue = maxElevation / screenHeight;
            }

            return coercedValue;
        }

        private static object CoerceMinimumElevationScreenUnits(DependencyObject obj, object value)
        {
            var coercedValue = (double)value;
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            var minElevation = cameraControl.MinimumElevation;
            var screenHeight = cameraControl.ScreenHeightmm;

            if (screenHeight > 0)
            {
                coercedValue = minElevation / screenHeight;
            }

            return coercedValue;
        }

        /// <summary>
        /// Scales ScreenWidthmm by pixels per elevation unit, taken from the scale bar height. For
        /// example, a 400-pixel bar over a range of 40 gives 10 pixels per unit, so the default
        /// width of 4 becomes 40 pixels.
        /// </summary>
        private static object CoerceScreenWidth(DependencyObject obj, object value)
        {
            var coercedValue = (double)value;
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            var actualHeight = cameraControl.elevationScaleBarGrid?.ActualHeight;

            if (actualHeight != null)
            {
                var maximumElevation = cameraControl.MaximumElevation;
                var minimumElevation = cameraControl.MinimumElevation;
                var elevationRange = maximumElevation - minimumElevation;
                var screenWidth = cameraControl.ScreenWidthmm;

                if (elevationRange > 0)
                {
                    coercedValue = screenWidth * ((double)actualHeight / elevationRange);
                }
            }

            return coercedValue;
        }

        /// <summary>
        /// Same scale as CoerceScreenWidth. With a 400-pixel bar and a range of 40, the default
        /// ScreenHeightmm of 3 gives 30 pixels, and HalfScreenHeight then becomes 15.
        /// </summary>
        private static object CoerceScreenHeight(DependencyObject obj, object value)
        {
            var coercedValue = (double)value;
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            var actualHeight = cameraControl.elevationScaleBarGrid?.ActualHeight;

            if (actualHeight != null)
            {
                var maximumElevation = cameraControl.MaximumElevation;
                var minimumElevation = cameraControl.MinimumElevation;
                var elevationRange = maximumElevation - minimumElevation;
                var screenHeight = cameraControl.ScreenHeightmm;

                if (elevationRange > 0)
                {
                    coercedValue = screenHeight * ((double)actualHeight / elevationRange);
                }
            }

            return coercedValue;
        }

        /// <summary>
        /// Without a loaded bar, or with a zero tick count or a range of zero or less, the incoming
        /// value is returned unchanged.
        /// </summary>
        private static object CoerceElevationScaleBarTickSeparation(DependencyObject obj, object value)
        {
            var autoScaleTickSepartion = (double)value;
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            int maxTickCount = 0;

            var elevationRange = cameraControl.MaximumElevation - cameraControl.MinimumElevation;
            if (cameraControl.AutoScaleAxes)
            {
                var canvasHeight = cameraControl.elevationScaleBarGrid?.ActualHeight;
                if (canvasHeight != null)
                {
                    // The integer cast truncates. A bar under 50 pixels gives 0, which skips
                    // auto-scaling.
                    maxTickCount = (int)((double)canvasHeight / DisplayTickSeparationPixels);

                    if (elevationRange > 0 && maxTickCount > 0)
                    {
                        double trialScaledInterval = 0;
                        // Finds the smallest multiple of 5 whose maxTickCount ticks span the
                        // range. With 8 ticks and a range of 40, it stops at 5, since 8 × 5 = 40
                        // is not less than 40. With a range of 50, it goes 5 (40 < 50) and then 10
                        // (80). Both the count and the range are positive here, so the loop ends.
                        do
                        {
                            trialScaledInterval += ElevationScaleBarAutoInterval;
                        } while (maxTickCount * trialScaledInterval < elevationRange);

                        autoScaleTickSepartion = trialScaledInterval;
                    }
                }
            }
            else
            {
                // Manual mode divides the range evenly. The default range of 40 over 5 ticks gives
                // a spacing of 8.
                maxTickCount = cameraControl.NumberOfElevationScaleBarTicks;
                if (elevationRange > 0 && maxTickCount > 0)
                {
                    autoScaleTickSepartion = elevationRange / maxTickCount;
                }
            }

            return autoScaleTickSepartion;
        }

        /// <summary>
        /// Auto mode converts the elevation spacing into screen units. For example, a spacing of 5
        /// with ScreenHeightmm of 3 gives about 1.667. Manual mode splits the screen-units range by
        /// the tick count: 13.333 / 5 is about 2.667.
        /// </summary>
        private static object CoerceScreenUnitsScaleBarTickSeparation(DependencyObject obj, object value)
        {
            var screenUnitsTickSeparation = (double)value;
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            int numberOfScreenUnitsScaleBarTicks = 0;

            if (cameraControl.AutoScaleAxes)
            {
                var elevationTickSeparation = cameraControl.ElevationScaleBarTickSeparation;
                var screenHeight = cameraControl.ScreenHeightmm;

                if (screenHeight > 0)
                {
                    screenUnitsTickSeparation = elevationTickSeparation / screenHeight;
                }
            }
            else
            {
                numberOfScreenUnitsScaleBarTicks = cameraControl.NumberOfScreenUnitsScaleBarTicks;
                var screenUnitsRange = cameraControl.MaximumElevationScreenUnits - cameraControl.MinimumElevationScreenUnits;

                if (screenUnitsRange > 0 && numberOfScreenUnitsScaleBarTicks > 0)
                {
                    screenUnitsTickSeparation = screenUnitsRange / numberOfScreenUnitsScaleBarTicks;
                }
            }

            return screenUnitsTickSeparation;
        }
        /// <summary>
        /// Uses the same conversion as the icon positions but skips the offset by icon size, so
        /// this is the raw elevation line.
        /// </summary>
        private static object CoerceCenterLinePosition(DependencyObject obj, object value)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            var elevation = cameraControl.CenterScreenElevation;

            return ConvertElevationToVerticalDisplayPosition(cameraControl, elevation);
        }

        private static object CoerceScaleBarHeight(DependencyObject obj, object value)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            var canvasHeight = cameraControl.screenElevationCanvas?.ActualHeight;
            var screenHeight = cameraControl.ScreenHeight;
            var countedHeight = value;

            if (canvasHeight != null)
            {
                countedHeight = (double)canvasHeight - screenHeight;
            }

            return (object)countedHeight;
        }

        #endregion

        #region Property Changed Callbacks.

        /// <summary>
        /// Re-coerces only the dependent point, since the icon sizes do not depend on the current
        /// elevation.
        /// </summary>
        private static void CurrentElevationChanged(object obj, DependencyPropertyChangedEventArgs args)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            cameraControl.CoerceValue(CurrentScreenPositionProperty);
        }

        private static void CenterScreenElevationChangedCallback(object obj, DependencyPropertyChangedEventArgs args)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            cameraControl.CoerceValue(CenterScreenPositionProperty);
        }

        private static void EBSDPatternElevationChangedCallback(object obj, DependencyPropertyChangedEventArgs args)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            cameraControl.CoerceValue(EBSDPatternPositionProperty);
        }

        /// <summary>
        /// The screen-units limits come first, because the manual screen-units tick spacing in
        /// CoerceControlPositions reads their difference. The sizes then come before the positions
        /// that read them.
        /// </summary>
        private static void ElevationLimitsChangedCallback(object obj, DependencyPropertyChangedEventArgs args)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            cameraControl.CoerceValue(MinimumElevationScreenUnitsProperty);
            cameraControl.CoerceValue(MaximumElevationScreenUnitsProperty);
            cameraControl.CoerceScreenIconDimensions();
            cameraControl.CoerceControlPositions();
        }

        /// <summary>
        /// ScreenHeightmm divides the screen-units limits, so those are refreshed before the icon
        /// sizes and positions.
        /// </summary>
        private static void ScreenHeightmmChangedCallback(object obj, DependencyPropertyChangedEventArgs args)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            cameraControl.CoerceValue(MinimumElevationScreenUnitsProperty);
            cameraControl.CoerceValue(MaximumElevationScreenUnitsProperty);
            cameraControl.CoerceScreenIconDimensions();
            cameraControl.CoerceControlPositions();
        }

        /// <summary>
        /// Width only affects ScreenWidth and the X offset, so the screen-units limits are left
        /// alone.
        /// </summary>
        private static void ScreenWidthmmChangedCallback(object obj, DependencyPropertyChangedEventArgs args)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            cameraControl.CoerceScreenIconDimensions();
            cameraControl.CoerceControlPositions();
        }

        /// <summary>
        /// Runs only when the coerced ScreenHeight actually changes, and keeps HalfScreenHeight at
        /// exactly half of the new value.
        /// </summary>
        private static void ScreenHeightChangedCallback(object obj, DependencyPropertyChangedEventArgs args)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            var screenHeight = (double)args.NewValue;
            cameraControl.HalfScreenHeight = 0.5 * screenHeight;
        }

        /// <summary>
        /// Only the pattern marker uses the icon width for centring.
        /// </summary>
        private static void EBSDIconWidthChangedCallback(object obj, DependencyPropertyChangedEventArgs args)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            cameraControl.CoerceValue(EBSDPatternPositionProperty);
        }

        /// <summary>
        /// In auto mode the coerce callback ignores this count, so the re-coercion returns the
        /// automatic value.
        /// </summary>
        private static void NumberOfElevationScaleBarTicksChanged(object obj, DependencyPropertyChangedEventArgs args)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            cameraControl.CoerceValue(ElevationScaleBarTickSeparationProperty);
        }

        private static void NumberOfScreenUnitsScaleBarTicksChanged(object obj, DependencyPropertyChangedEventArgs args)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            cameraControl.CoerceValue(ScreenUnitsScaleBarTickSeparationProperty);
        }

        /// <summary>
        /// The elevation spacing is coerced first, because the auto screen-units spacing is derived
        /// from it.
        /// </summary>
        private static void AutoScaleAxesChanged(object obj, DependencyPropertyChangedEventArgs args)
        {
            var cameraControl = obj as EBSDCameraScreenElevationPositionControl;
            cameraControl.CoerceValue(ElevationScaleBarTickSeparationProperty);
            cameraControl.CoerceValue(ScreenUnitsScaleBarTickSeparationProperty);
        }

        #endregion

        #region Private Methods.

        #region Positioning Helper Methods.

        /// <summary>
        /// X is the canvas centre (0 before the parts load), and Y comes from the elevation
        /// conversion. Both are then shifted back by half the icon size, so the point is the icon's
        /// top-left corner.
        /// </summary>
        private static Point GetScreenIconDisplayPosition(EBSDCameraScreenElevationPositionControl cameraControl, double elevation)
        {
            double horizontalPosition = 0;
            var canvasWidth = cameraControl.screenElevationCanvas?.ActualWidth;
            if (canvasWidth != null)
            {
                horizontalPosition = (double)canvasWidth * 0.5;
            }

            // The vertical scale is measured on the scale bar grid, while the horizontal centre
            // comes from the canvas width.
            var verticalPosition = ConvertElevationToVerticalDisplayPosition(cameraControl, elevation);

            var initialPosition = new Point(horizontalPosition, verticalPosition);

            return OffsetByScreenDimensions(cameraControl, initialPosition);
        }

        /// <summary>
        /// Maps the elevation linearly onto the scale bar height, with the minimum at the top (Y
        /// grows with elevation). It returns 0 if the bar is missing, has no height, or the range
        /// is zero or less.
        /// </summary>
        private static double ConvertElevationToVerticalDisplayPosition(EBSDCameraScreenElevationPositionControl cameraControl,
            double elevation)
        {
            double verticalPosition = 0;

            var canvasHeight = cameraControl.elevationScaleBarGrid?.ActualHeight;

            if (canvasHeight != null)
            {
                if ((double)canvasHeight > 0)
                {
                    var minimumElevation = cameraControl.MinimumElevation;
                    var maximumElevation = cameraControl.MaximumElevation;
                    var halfScreenHeight = cameraControl.HalfScreenHeight;

                    var elevationRange = maximumElevation - minimumElevation;

                    // Prevent a potential divide by zero.
                    if (elevationRange > 0)
                    {
                        // For example, a bar 400 high, a range from -20 to 20, elevation 0 and
                        // HalfScreenHeight 15 give 400 × 0.5 + 15 = 215. Elevations outside the
                        // limits map outside the bar without clamping.
                        verticalPosition = (double)canvasHeight * ((elevation - minimumElevation) / elevationRange) +
                            halfScreenHeight;
                    }
                }
            }

            return verticalPosition;
        }

        /// <summary>
        /// Subtracts half of the pixel icon size. With a 40 × 30 icon, (150, 215) becomes (130,
        /// 200). ScreenWidth and ScreenHeight must already be coerced for this to be current.
        /// </summary>
        private static Point OffsetByScreenDimensions(EBSDCameraScreenElevationPositionControl cameraControl, Point initialPosition)
        {
            var negativeHalfScreenHeight = -cameraControl.ScreenHeight * 0.5;
            var negativeHalfScreenWidth = -cameraControl.ScreenWidth * 0.5;

            return new Point(initialPosition.X + negativeHalfScreenWidth, initialPosition.Y + negativeHalfScreenHeight);
        }

        #endregion

        #region Events Handlers.

        /// <summary>
        /// If either part is missing, returns early with no size subscriptions, so all derived
        /// properties keep their fallback values.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var areMembersInitialized = InitializeMembers();

            if (!areMembersInitialized)
            {
                return;
            }

            // These subscriptions recompute sizes and positions whenever either part resizes.
            // Without them, the layout would stay as it was at first load.
            screenElevationCanvas.SizeChanged += new SizeChangedEventHandler(OnScreenElevationCanvasSizeChanged);
            elevationScaleBarGrid.SizeChanged += new SizeChangedEventHandler(OnElevationScaleBarSizeChanged);

            // Same order as ElevationLimitsChangedCallback: screen-units limits, then icon sizes,
            // then positions.
            CoerceValue(MinimumElevationScreenUnitsProperty);
            CoerceValue(MaximumElevationScreenUnitsProperty);
            CoerceScreenIconDimensions();
            CoerceControlPositions();
        }

        /// <summary>
        /// Removes the handlers added in OnLoaded. The fields are kept, so a later Loaded reuses
        /// them and subscribes again, which keeps each subscription paired with one unsubscription.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (screenElevationCanvas != null)
            {
                screenElevationCanvas.SizeChanged -= new SizeChangedEventHandler(OnScreenElevationCanvasSizeChanged);
            }

            if (elevationScaleBarGrid != null)
            {
                elevationScaleBarGrid.SizeChanged -= new SizeChangedEventHandler(OnElevationScaleBarSizeChanged);
            }
        }

        /// <summary>
        /// A canvas width change moves the horizontal centre. The shared sequence also refreshes
        /// the vertical values.
        /// </summary>
        private void OnScreenElevationCanvasSizeChanged(object sender, SizeChangedEventArgs e)
        {
            CoerceScreenIconDimensions();
            CoerceControlPositions();
        }

        /// <summary>
        /// The bar height sets the pixels per elevation unit, so the sizes have to be recomputed
        /// before the positions.
        /// </summary>
        private void OnElevationScaleBarSizeChanged(object sender, SizeChangedEventArgs e)
        {
            CoerceScreenIconDimensions();
            CoerceControlPositions();
        }

        #endregion

        /// <summary>
        /// Returns true only when both parts are found. LoadOrReturn signals a missing part with
        /// ArgumentNullException.
        /// </summary>
        private bool InitializeMembers()
        {
            try
            {
                screenElevationCanvas = LoadOrReturn(screenElevationCanvas, ScreenElevationCanvasName);
                elevationScaleBarGrid = LoadOrReturn(elevationScaleBarGrid, ScreenElevationScaleBarGridName);
                return true;
            }
            catch (ArgumentNullException e)
            {
                // The exception thrown by LoadOrReturn carries a non-empty message, so this
                // evaluates to false and OnLoaded stops.
                return string.IsNullOrEmpty(e.Message);
            }
        }

        /// <summary>
        /// The width is coerced first. Coercing ScreenHeight can change HalfScreenHeight through
        /// its callback, which the later position coercions read.
        /// </summary>
        private void CoerceScreenIconDimensions()
        {
            CoerceValue(ScreenWidthProperty);
            CoerceValue(ScreenHeightProperty);
        }

        /// <summary>
        /// Order matters: the positions depend on the sizes coerced earlier, and the screen-units
        /// tick spacing in auto mode reads the elevation tick spacing coerced just before it.
        /// </summary>
        private void CoerceControlPositions()
        {
            CoerceValue(CenterScreenPositionProperty);
            CoerceValue(CenterLinePositionProperty);
            CoerceValue(EBSDPatternPositionProperty);
            CoerceValue(CurrentScreenPositionProperty);
            CoerceValue(ElevationScaleBarTickSeparationProperty);
            CoerceValue(ScreenUnitsScaleBarTickSeparationProperty);
        }

        /// <summary>
        /// Looks up the part only when the field is still null, so parts found on an earlier load
        /// are kept. If the lookup finds nothing, it throws with the part name in the message.
        /// </summary>
        private T LoadOrReturn<T>(T variable, string templateChildName)
        {
            if (variable == null)
            {
                // GetTemplateChild returns a DependencyObject, so the cast goes through object to
                // reach the generic T.
                variable = (T)(object)GetTemplateChild(templateChildName);
                if (variable == null)
                {
                    throw new ArgumentNullException(templateChildName + " not found");
                }
            }
            return variable;
        }

        #endregion
    }
}
