/*
 * Renders a sphere plot as a WPF element inside a square centred in its render area. OnRender
 * picks the smaller render dimension, copies the projection onto the plot, then either draws a
 * circular pole figure (DrawPoleFigure) or a figure scaled to fit the plot's outline
 * (DrawCleanIPF). Both paths size a WriteableBitmap to the data area and call
 * EnsureDataUpdateScheduled. That method either rasterises the plot's data points synchronously,
 * or starts a thread-pool task whose UI-thread continuation copies the pixels in and reschedules.
 * Subscriptions to the plot's property, data and initialisation events trigger redraws; they are
 * removed on Unloaded and restored on Loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using log4net;
using NORVOLOR.Mustang.Controls.Properties;
using NORVOLOR.Mustang.Controls.Utilities;
using NORVOLOR.Mustang.Data.Ebsd.PoleFigures;
using NORVOLOR.Mustang.Notification.Interfaces;
using NORVOLOR.Mustang.ReactiveExtensions;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Draws visualization of <see cref="SpherePlot"/> in Pole figure visual.
    /// </summary>
    public class SpherePlotVisual : FrameworkElement, IDisposable
    {
        /// <summary>
        /// Logger for this type, used to record the warning when rendering runs out of memory.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        // Id for sending notifications to the EventNotificationHub
        private const int NotificationSenderId = 78;
        // Id of a notification sent when memory cannot be allocated because a memory threshold or limit is hit.
        private const int InsufficientMemoryForRender = 1;


///     The plot for the pole figure.
        public static readonly DependencyProperty SpherePlotProperty =
            DependencyProperty.Register("SpherePlot", typeof(SpherePlot), typeof(SpherePlotVisual),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnSpherePlotChanged));
        
        /// <summary>
        /// Assigning a plot runs OnSpherePlotChanged, which moves the event subscriptions from the
        /// old plot to the new one. AffectsRender also requests a new render pass.
        /// </summary>
        public SpherePlot SpherePlot
        {
            get => (SpherePlot)GetValue(SpherePlotProperty);
            set => SetValue(SpherePlotProperty, value);
        }

        /// <summary>
        /// Stays at the default 0 until set. Both draw paths skip Miller-index labels unless this
        /// is greater than 0, and the value is passed to MillerIndicesVisual.GetFormattedText for
        /// every label.
        /// </summary>
        public static readonly DependencyProperty LaueGroupProperty =
            DependencyProperty.Register("LaueGroup", typeof(int), typeof(SpherePlotVisual),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

        public int LaueGroup
        {
            get => (int)GetValue(LaueGroupProperty);
            set => SetValue(LaueGroupProperty, value);
        }

        /// <summary>
        /// The font properties take their identity from TextElement through AddOwner. They feed the
        /// Typeface and FontSize used for every text label drawn here.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty =
            TextElement.FontFamilyProperty.AddOwner(typeof(SpherePlotVisual));

        [Localizability(LocalizationCategory.Font)]
        public FontFamily FontFamily
        {
            get => (FontFamily)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public static readonly DependencyProperty FontSizeProperty =
            TextElement.FontSizeProperty.AddOwner(typeof(SpherePlotVisual));

        [TypeConverter(typeof(FontSizeConverter))]
        [Localizability(LocalizationCategory.None)]
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public static readonly DependencyProperty FontStretchProperty =
            TextElement.FontStretchProperty.AddOwner(typeof(SpherePlotVisual));

        public FontStretch FontStretch
        {
            get => (FontStretch)GetValue(FontStretchProperty);
            set => SetValue(FontStretchProperty, value);
        }

        public static readonly DependencyProperty FontStyleProperty =
            TextElement.FontStyleProperty.AddOwner(typeof(SpherePlotVisual));

        public FontStyle FontStyle
        {
            get => (FontStyle)GetValue(FontStyleProperty);
            set => SetValue(FontStyleProperty, value);
        }

        public static readonly DependencyProperty FontWeightProperty =
            TextElement.FontWeightProperty.AddOwner(typeof(SpherePlotVisual));

        public FontWeight FontWeight
        {
            get => (FontWeight)GetValue(FontWeightProperty);
            set => SetValue(FontWeightProperty, value);
        }

        /// <summary>
        /// When true, each Miller label is formatted a second time with the four-index flag set,
        /// and that text replaces the three-index text built first.
        /// </summary>
        public static readonly DependencyProperty UseFourIndicesProperty =
            DependencyProperty.Register("UseFourIndices", typeof(bool), typeof(SpherePlotVisual),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool UseFourIndices
        {
            get => (bool)GetValue(UseFourIndicesProperty);
            set => SetValue(UseFourIndicesProperty, value);
        }

        /// <summary>
        /// OnRender reads this flag to choose a path: true draws the full circular pole figure,
        /// false draws the outline-fitted figure through DrawCleanIPF.
        /// </summary>
        public static readonly DependencyProperty DrawSphereProperty =
            DependencyProperty.Register("DrawSphere", typeof(bool), typeof(SpherePlotVisual),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool DrawSphere
        {
            get => (bool)GetValue(DrawSphereProperty);
            set => SetValue(DrawSphereProperty, value);
        }

        /// <summary>
        /// Only DrawPoleFigure reads this flag. DrawCleanIPF draws no great circles whatever its
        /// value.
        /// </summary>
        public static readonly DependencyProperty DrawGreatCirclesProperty =
            DependencyProperty.Register("DrawGreatCircles", typeof(bool), typeof(SpherePlotVisual),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool DrawGreatCircles
        {
            get => (bool)GetValue(DrawGreatCirclesProperty);
            set => SetValue(DrawGreatCirclesProperty, value);
        }

        /// <summary>
        /// OnRender copies this value onto SpherePlot.DisplayProjection at the start of every
        /// render pass, before any projection is requested from the plot.
        /// </summary>
        public static readonly DependencyProperty DisplayProjectionProperty =
            DependencyProperty.Register("DisplayProjection", typeof(ProjectionType), typeof(SpherePlotVisual),
                new FrameworkPropertyMetadata(ProjectionType.StereographicUpper, FrameworkPropertyMetadataOptions.AffectsRender));

        public ProjectionType DisplayProjection
        {
            get => (ProjectionType)GetValue(DisplayProjectionProperty);
            set => SetValue(DisplayProjectionProperty, value);
        }
        
        /// <summary>
        /// The default is Transparent, so highlight ellipses are drawn but stay invisible until a
        /// colour is set.
        /// </summary>
        public static readonly DependencyProperty HighlightedColourProperty =
            DependencyProperty.Register("HighlightedColour", typeof(Color), typeof(SpherePlotVisual),
                new FrameworkPropertyMetadata(Colors.Transparent, FrameworkPropertyMetadataOptions.AffectsRender));

        public Color HighlightedColour
        {
            get => (Color)GetValue(HighlightedColourProperty);
            set => SetValue(HighlightedColourProperty, value);
        }
        
        /// <summary>
        /// Each vector is projected through the plot and marked with an ellipse; null skips
        /// highlighting. A redraw is requested when a different enumerable is assigned.
        /// </summary>
        public static readonly DependencyProperty HighlightedVectorsProperty =
            DependencyProperty.Register("HighlightedVectors", typeof(IEnumerable<Vector3D>), typeof(SpherePlotVisual),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public IEnumerable<Vector3D> HighlightedVectors
        {
            get => (IEnumerable<Vector3D>)GetValue(HighlightedVectorsProperty);
            set => SetValue(HighlightedVectorsProperty, value);
        }
        
        /// <summary>
        /// Sets only the marker radius for data points in RenderSpherePlotData. Tiny gives radius 1
        /// (a 3x3 square), Small gives radius 2 (5x5), and any other value gives a single pixel.
        /// </summary>
        public static readonly DependencyProperty SymbolSizeProperty =
            DependencyProperty.Register("SymbolSize", typeof(SymbolSize), typeof(SpherePlotVisual),
                new FrameworkPropertyMetadata(SymbolSize.Normal, FrameworkPropertyMetadataOptions.AffectsRender));

        public SymbolSize SymbolSize
        {
            get => (SymbolSize)GetValue(SymbolSizeProperty);
            set => SetValue(SymbolSizeProperty, value);
        }

        /// <summary>
        /// Fills the clip shape (circle or outline) before the data bitmap is drawn on top, so it
        /// shows through the bitmap's unwritten pixels.
        /// </summary>
        public static readonly DependencyProperty BackgroundColourProperty =
            DependencyProperty.Register("BackgroundColour", typeof(Color), typeof(SpherePlotVisual),
                new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.AffectsRender));

        public Color BackgroundColour
        {
            get => (Color)GetValue(BackgroundColourProperty);
            set => SetValue(BackgroundColourProperty, value);
        }

        /// <summary>
        /// Used for the degree labels and the top and right labels in the pole figure, and for the
        /// Miller labels in DrawCleanIPF.
        /// </summary>
        public static readonly DependencyProperty ExternalLabelsColourProperty =
            DependencyProperty.Register("ExternalLabelsColour", typeof(Color), typeof(SpherePlotVisual),
                new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public Color ExternalLabelsColour
        {
            get => (Color)GetValue(ExternalLabelsColourProperty);
            set => SetValue(ExternalLabelsColourProperty, value);
        }

        /// <summary>
        /// Used only for the Miller labels inside the circular pole figure.
        /// </summary>
        public static readonly DependencyProperty InternalLabelsColourProperty =
            DependencyProperty.Register("InternalLabelsColour", typeof(Color), typeof(SpherePlotVisual),
                new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public Color InternalLabelsColour
        {
            get => (Color)GetValue(InternalLabelsColourProperty);
            set => SetValue(InternalLabelsColourProperty, value);
        }

        /// <summary>
        /// One subscription per plot event. Each is null while not subscribed, which keeps
        /// UnsubscribeFromSpherePlotEvents safe to call repeatedly.
        /// </summary>
        private IDisposable spherePlotPropertiesEventSubscription;
        private IDisposable spherePlotInitializeEventSubscription;
        private IDisposable dataChangedEventSubscription;

        /// <summary>
        /// The first flag is true while the three subscriptions are live. The second flag records
        /// that Unloaded removed them, so Loaded knows to restore them.
        /// </summary>
        private bool currentlySubscribedToSpherePlotEvents;
        private bool subscribeToSpherePlotEventsWhenLoaded;

        /// <summary>
        /// The bitmap and the width, height and offset it was created for. Background render
        /// results are checked against these values and discarded when the layout has changed in
        /// the meantime.
        /// </summary>
        private WriteableBitmap currentDataBitmap;
        private int currentDataWidth;
        private int currentDataHeight;
        private Point currentDataOffset;
        /// <summary>
        /// Factor that RenderSpherePlotData applies to offset-relative projected points. It is 1
        /// for the pole figure and the outline fit factor in DrawCleanIPF.
        /// </summary>
        private double currentScaleFactor;
        /// <summary>
        /// Non-null while a background render or its continuation is outstanding. Without
        /// immediate, EnsureDataUpdateScheduled starts no new task while this is set.
        /// </summary>
        private Task renderDataTask;
        /// <summary>
        /// Set by OnRender and by data changes, and cleared when a render starts. If it is set
        /// again during a render, the completion handler starts another pass.
        /// </summary>
        private bool renderDataRequired;
        /// <summary>
        /// Cancelled at the start of every OnRender and replaced before each background render, so
        /// only the newest task keeps a live token.
        /// </summary>
        private CancellationTokenSource cancelTokenSource;

        /// <summary>
        /// Captured on the first OnRender, which runs on the UI thread. Render continuations are
        /// queued here so they can touch the bitmap.
        /// </summary>
        private TaskScheduler scheduler;
        private bool disposed = false;

        /// <summary>
        /// Clipping to bounds keeps labels and pulsing highlights inside the element.
        /// Nearest-neighbour scaling keeps the data pixels unblended when the bitmap is drawn.
        /// </summary>
        static SpherePlotVisual()
        {
            UIElement.ClipToBoundsProperty.OverrideMetadata(typeof(SpherePlotVisual), new PropertyMetadata(true));
            RenderOptions.BitmapScalingModeProperty.OverrideMetadata(typeof(SpherePlotVisual), new FrameworkPropertyMetadata(BitmapScalingMode.NearestNeighbor));
        }

        /// <summary>
        /// The Loaded and Unloaded handlers pair up, so subscriptions follow the element in and out
        /// of the visual tree.
        /// </summary>
        public SpherePlotVisual()
        {
            currentlySubscribedToSpherePlotEvents = false;
            subscribeToSpherePlotEventsWhenLoaded = false;
            cancelTokenSource = new CancellationTokenSource();
            Unloaded += SpherePlotVisualUnloaded;
            Loaded += SpherePlotVisualLoaded;
        }

        /// <summary>
        /// Restores subscriptions only after Unloaded removed them and a plot is still set. The
        /// redraw is queued on the dispatcher rather than run inline.
        /// </summary>
        private void SpherePlotVisualLoaded(object sender, RoutedEventArgs e)
        {
            if (subscribeToSpherePlotEventsWhenLoaded)
            {
                var spherePlot = this.SpherePlot;
                if (spherePlot != null)
                {
                    this.SubscribeToSpherePlotEvents(spherePlot);
                    subscribeToSpherePlotEventsWhenLoaded = false;
                    currentlySubscribedToSpherePlotEvents = true;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        InvalidateVisual();
                    }));
                }
            }
        }

        /// <summary>
        /// Removes the subscriptions while the element is out of the tree and sets the flag so the
        /// next Loaded re-subscribes.
        /// </summary>
        private void SpherePlotVisualUnloaded(object sender, RoutedEventArgs e)
        {
            if (currentlySubscribedToSpherePlotEvents && SpherePlot != null)
            {
                UnsubscribeFromSpherePlotEvents();
                subscribeToSpherePlotEventsWhenLoaded = true;
                currentlySubscribedToSpherePlotEvents = false;
            }
        }

        /// <summary>
        /// Static property-changed callback. It forwards to the instance method and ignores any
        /// other DependencyObject type.
        /// </summary>
        private static void OnSpherePlotChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SpherePlotVisual sender))
            {
                return;
            }

            sender.OnSpherePlotChanged(e);
        }

        /// <summary>
        /// Unsubscribes whenever there was an old plot and subscribes to any new one, so a null
        /// assignment just detaches. A redraw is queued either way.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "The DependeceyProperty is only registered for SpherePlot, so it is safe to cast.")]
        public void OnSpherePlotChanged(DependencyPropertyChangedEventArgs e)
        {
            var oldValue = e.OldValue as SpherePlot;
            var newValue = e.NewValue as SpherePlot;

            if (oldValue != null)
            {
                this.UnsubscribeFromSpherePlotEvents();
                currentlySubscribedToSpherePlotEvents = false;
            }

            if (newValue != null)
            {
                this.SubscribeToSpherePlotEvents(newValue);
                currentlySubscribedToSpherePlotEvents = true;
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                InvalidateVisual();
            }));
        }

        /// <summary>
        /// A null plot is ignored. Callers remove earlier subscriptions first, because these
        /// assignments overwrite the fields without disposing the previous values.
        /// </summary>
        private void SubscribeToSpherePlotEvents(SpherePlot spherePlot)
        {
            if (spherePlot == null) { return; }

            // Subscriptions are disposed when the object is unloaded
            spherePlotPropertiesEventSubscription = spherePlot
                .FromWeakPropertyChanged()
                .Subscribe(OnSpherePlotPropertiesChanged);

            // Data change notifications pass through ThrottleResponsive with a 500 ms window. They
            // are then observed on the Dispatcher, so OnSpherePlotDataChanged runs on the UI
            // thread.
            dataChangedEventSubscription = spherePlot
                .FromWeakEventPattern<EventArgs, SpherePlot>((d, eh) => d.DataChanged += eh, (d, eh) => d.DataChanged -= eh)
                .ThrottleResponsive(TimeSpan.FromMilliseconds(500d))
                .ObserveOn(Dispatcher)
                .Subscribe(e => OnSpherePlotDataChanged(e.Sender, e.EventArgs));

            // Redraw plot when spherePlot Initialized
            spherePlotInitializeEventSubscription = spherePlot
                .FromWeakEvent<EventArgs, SpherePlot>((d, eh) => d.Initialized += eh, (d, eh) => d.Initialized -= eh)
                .Subscribe(e => RedrawSpherePlot());
        }

        /// <summary>
        /// Disposes and nulls each subscription independently, so a second call, as from Dispose
        /// after Unloaded, does nothing.
        /// </summary>
        private void UnsubscribeFromSpherePlotEvents()
        {
            if (spherePlotPropertiesEventSubscription != null)
            {
                spherePlotPropertiesEventSubscription.Dispose();
                spherePlotPropertiesEventSubscription = null;
            }
            if (dataChangedEventSubscription != null)
            {
                dataChangedEventSubscription.Dispose();
                dataChangedEventSubscription = null;
            }
            if (spherePlotInitializeEventSubscription != null)
            {
                spherePlotInitializeEventSubscription.Dispose();
                spherePlotInitializeEventSubscription = null;
            }
        }

        /// <summary>
        /// Queues InvalidateVisual on the element's dispatcher, whichever thread raised the change.
        /// The event arguments are not inspected.
        /// </summary>
        private void OnSpherePlotPropertiesChanged(PropertyChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                InvalidateVisual();
            }));
        }

        /// <summary>
        /// Handles the plot's Initialized event the same way: it only queues a redraw.
        /// </summary>
        private void RedrawSpherePlot()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                InvalidateVisual();
            }));
        }

        /// <summary>
        /// Marks the data as stale first, so a later pass still picks up the change even when
        /// nothing can be scheduled now. Scheduling needs a sender that implements
        /// ISpherePlotRendering and a bitmap of non-zero size from a previous render. With
        /// immediate false, an interactive view starts no task while one is outstanding; that
        /// task's completion handler reschedules instead.
        /// </summary>
        private void OnSpherePlotDataChanged(object sender, EventArgs e)
        {
            renderDataRequired = true;


            var iPlotRendering = sender as ISpherePlotRendering;
            if (iPlotRendering == null || currentDataWidth <= 0 || currentDataHeight <= 0)
            {
                return;
            }
            EnsureDataUpdateScheduled(iPlotRendering, SymbolSize, false);
        }

        /// <summary>
        /// The scheduler must exist before any background render, and a bitmap only exists after
        /// this method has run, so EnsureDataUpdateScheduled can rely on it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (scheduler == null)
            {
                scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            }

            // Cancels any background render started before this layout. renderDataRequired is then
            // set so the draw path below schedules a fresh render for the current geometry.
            cancelTokenSource.Cancel();
            renderDataRequired = true;

            // The plot is drawn in a square of the smaller dimension, truncated to an int. For a
            // 300x200 render size this gives a 200x200 square, centred with a horizontal offset of
            // 50.
            int renderSize = (int)Math.Min(RenderSize.Width, RenderSize.Height);
            if (SpherePlot != null && renderSize > 0)
            {
                SpherePlot.DisplayProjection = DisplayProjection;

                if (!DrawSphere)
                {
                    DrawCleanIPF(drawingContext, new Size(renderSize, renderSize), SpherePlot, SymbolSize);
                }
                else
                {
                    DrawPoleFigure(drawingContext, new Size(renderSize, renderSize), SpherePlot, SymbolSize);
                }
            }
        }

        /// <summary>
        /// Draws a pole figure in a square size in the middle of the visual.
        /// </summary>
        private void DrawPoleFigure(DrawingContext drawingContext, Size size, ISpherePlotRendering plot, SymbolSize symbolSize)
        {
            // Typeface shared by the degree, Miller and top/right labels in this method.
            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);

            // 80 % of the given space
            var displaySize = new Size((int)(size.Width * 0.8), (int)(size.Height * 0.8));

            // Arrange the plot in the middle of the 10 % area, starting at 10 % of the selected space
            var displayOffset = new Point(size.Width * 0.1, size.Height * 0.1);

            // Offset that by the top-left corner of the visual.
            var visualOffsetX = (RenderSize.Width - size.Width) / 2;
            var visualOffsetY = (RenderSize.Height - size.Height) / 2;
            // Example for a 200 square in a 300x200 element: displaySize is 160x160, and
            // displayOffset is (20,20) shifted by (50,0), giving (70,20).
            displayOffset.Offset(visualOffsetX, visualOffsetY);

            // These are set before any projection is requested from the plot in this pass. The
            // data render subtracts the same offset from projected points to get bitmap pixels.
            plot.DisplaySize = displaySize;
            plot.DisplayOffset = displayOffset;

            var middlePoint = new Point(size.Width / 2 + visualOffsetX, size.Height / 2 + visualOffsetY);
            // A radius of 0.4 of the square is half of the 80 % display size, so the circle is
            // inscribed in the display area: a 200 square gives radius 80 within a 160 display.
            var sphereRadius = size.Width * 0.4;

            // Clip outside non-IPF area.
            var ellipse = new EllipseGeometry(middlePoint, sphereRadius, sphereRadius);
            // The frozen geometry is used both as the clip and as the background fill shape.
            ellipse.Freeze();
            // This clip must be popped before the labels are drawn; the matching Pop follows the
            // DrawImage call.
            drawingContext.PushClip(ellipse);

            // Fill the canvas with the background colour
            drawingContext.DrawGeometry(new SolidColorBrush(BackgroundColour), null, ellipse);

            // Now we can use the max size we have for the displaySize.
            currentScaleFactor = 1d;

            var bitmapWidth = (int)displaySize.Width;
            var bitmapHeight = (int)displaySize.Height;
            // Any change in bitmap size or display offset drops the bitmap, so a new one matching
            // the layout is created below.
            if (bitmapWidth != currentDataWidth || bitmapHeight != currentDataHeight || displayOffset.X != currentDataOffset.X ||
                displayOffset.Y != currentDataOffset.Y)
            {
                ClearBitmap();
            }

            if (currentDataBitmap == null)
            {
                CreateBitmap(bitmapWidth, bitmapHeight, displayOffset);
            }
            // Passing immediate true starts a new background render even while an older one is
            // outstanding. A non-interactive view fills the bitmap synchronously here, before
            // DrawImage uses it.
            EnsureDataUpdateScheduled(plot, symbolSize, true);

            var rect = new Rect(displayOffset, displaySize);
            // The rectangle equals the bitmap size because the scale factor is 1, so data pixels
            // map one to one.
            drawingContext.DrawImage(currentDataBitmap, rect);

            // Since we don´t have clipRect anymore with the Circle, we want to pop the clip now to draw the labels.
            drawingContext.Pop();

            // Highlight radius is 1/70 of the display width, truncated below: a 160 display gives
            // 2.28, so 2.
            var highlightSize = plot.DisplaySize.Width / 70;
            if (HighlightedVectors != null)
            {
                var color = this.HighlightedColour;
                var highlight = (int)highlightSize;
                var brush = new SolidColorBrush(this.HighlightedColour);
                var pen = new Pen(brush, 1);

                // In an interactive view, one clock animates both radii of every highlight from 0
                // to the full radius and back every half second, so all markers pulse in step.
                if (StyleOptions.GetIsViewInteractive(this))
                {
                    var animation = new DoubleAnimation(0, highlight, new Duration(TimeSpan.FromSeconds(0.5)))
                    {
                        AutoReverse = true,
                        RepeatBehavior = RepeatBehavior.Forever
                    };

                    var animationClock = animation.CreateClock();

                    foreach (var vector in HighlightedVectors)
                    {
                        var displayPoint = plot.ProjectVector(vector);
                        drawingContext.DrawEllipse(brush, pen, displayPoint, null, highlight, animationClock, highlight, animationClock);
                    }
                }
                else
                {
                    // Without interaction, highlights are drawn at a fixed radius.
                    foreach (var vector in HighlightedVectors)
                    {
                        var displayPoint = plot.ProjectVector(vector);
                        drawingContext.DrawEllipse(brush, pen, displayPoint, highlight, highlight);
                    }
                }
            }
            
            if (DrawGreatCircles)
            {
                var latitudeStep = 10.0; // Rotating step to rearranging labels.
                var textBackAndForth = false;
                var p = new Pen(Brushes.LightGray, 1);

                // Latitudes run from -80 to 80 in steps of 10, 17 values. Each draws two
                // polylines, one for each value of the second argument.
                for (var latitude = -90.0 + latitudeStep; latitude < 90.0; latitude += latitudeStep)
                {
                    var pointsN = plot.GetGreatCirclePolyline(latitude, true, false);
                    if (pointsN != null && pointsN.Length > 0)
                    {
                        var pathN = PoleFigureHelperLegacy.GeneratePolylinePath(pointsN);
                        drawingContext.DrawGeometry(null, p, pathN);
                    }

                    var pointsS = plot.GetGreatCirclePolyline(latitude, false, false);
                    if (pointsS != null && pointsS.Length > 0)
                    {
                        var pathS = PoleFigureHelperLegacy.GeneratePolylinePath(pointsS);
                        drawingContext.DrawGeometry(null, p, pathS);
                    }

                    // Add longitude labels at the bottom of the plot.
                    if (textBackAndForth)
                    {
                        // Only every other latitude gets a label, because the flag starts false:
                        // -70, -50, -30, -10, 10, 30, 50 and 70. Each label is right-aligned 2 px
                        // left of the projected point and centred vertically on it.
                        var displayPoint = plot.ProjectVector(plot.GetLongLatVector(latitude, -90), false);
                        var text = new FormattedText(string.Format(CultureInfo.CurrentCulture, "{0} °", latitude), CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight, typeface, FontSize, new SolidColorBrush(ExternalLabelsColour), 1);

                        var dx = -text.Width - 2;
                        var dy = -text.Height / 2;
                        drawingContext.DrawText(text, new Point(displayPoint.X + dx, displayPoint.Y + dy));
                    }
                    textBackAndForth = !textBackAndForth;
                }
            }

            // The outline polyline from the plot is stroked 2 px black over the data and grid.
            var outlineExtremes = plot.GetOutlinePolyline(true);
            if (outlineExtremes != null && outlineExtremes.Length > 0)
            {
                var outlinePath = PoleFigureHelperLegacy.GeneratePolylinePath(outlineExtremes, true, true);
                drawingContext.DrawGeometry(null, new Pen(Brushes.Black, 2), outlinePath);
            }

            // Labels are skipped entirely unless LaueGroup is positive.
            var labels = plot.GetDisplayLabels(true);
            if (labels != null && labels.Length > 0 && LaueGroup > 0)
            {
                double dx = 0, dy = 0;
                foreach (var label in labels)
                {
                    var formattedText = MillerIndicesVisual.GetFormattedText(label.DisplayIndices, LaueGroup, false, false, true, false, typeface,
                        FontSize, new SolidColorBrush(InternalLabelsColour), FlowDirection.LeftToRight, true);

                    if (UseFourIndices)
                    {
                        formattedText = MillerIndicesVisual.GetFormattedText(label.DisplayIndices, LaueGroup, true, false, true, false, typeface,
                            FontSize, new SolidColorBrush(InternalLabelsColour), FlowDirection.LeftToRight, true);
                    }

                    // LabelShift updates dx and dy by reference from the formatted text and the
                    // label's alignment. The text is drawn at the label position plus that shift.
                    PoleFigureHelperLegacy.LabelShift(formattedText, label.Alignment, ref dx, ref dy);

                    var position = new Point(label.Position.X + dx, label.Position.Y + dy);
                    drawingContext.DrawText(formattedText, new Point(position.X, position.Y));
                }
            }

            // Crosshair
            drawingContext.DrawLine(new Pen(Brushes.DarkGray, 1), new Point(size.Width / 2 + visualOffsetX, displayOffset.Y), new  Point(size.Width / 2 + visualOffsetX, displayOffset.Y + displaySize.Height));
            // Crosshair: a vertical and a horizontal line through the centre, each spanning the
            // display square.
            drawingContext.DrawLine(new Pen(Brushes.DarkGray, 1), new Point(displayOffset.X, size.Height / 2 + visualOffsetY), new Point(displayOffset.X + displaySize.Width, size.Height / 2 + visualOffsetY));

            // Top label, bottom position.
            if (!string.IsNullOrEmpty(plot.TopLabel))
            {
                var text = new FormattedText(plot.TopLabel, CultureInfo.InvariantCulture,
                                             FlowDirection.LeftToRight, typeface, FontSize,
                                             new SolidColorBrush(ExternalLabelsColour), 1);

                // Centred horizontally on the square and placed 2 px above the display area.
                var dx = -text.Width / 2;
                var dy = -text.Height - 2;
                drawingContext.DrawText(text, new Point(size.Width / 2 + dx + visualOffsetX, displayOffset.Y + dy));
            }

            // Right label, right position.
            if (!string.IsNullOrEmpty(plot.RightLabel))
            {
                var text = new FormattedText(plot.RightLabel, CultureInfo.InvariantCulture,
                                             FlowDirection.LeftToRight, typeface, FontSize,
                                             new SolidColorBrush(ExternalLabelsColour), 1);

                // Placed 2 px right of the display area and centred vertically on the square's
                // middle.
                var dx = 2;
                var dy = -text.Height / 2;
                drawingContext.DrawText(text, new Point(displayOffset.X + displaySize.Width + dx, size.Height / 2 + dy + visualOffsetY));
            }

            // Add the indent circle
            drawingContext.DrawEllipse(null, new Pen(Brushes.Black, 1),
                                       new Point(size.Width / 2 + visualOffsetX, size.Height / 2 + visualOffsetY),
                                       size.Width * 0.4, size.Height * 0.4);
        }

        /// <summary>
        /// Draws a pole figure in a square size in the middle of the visual.
        /// </summary>
        private void DrawCleanIPF(DrawingContext drawingContext, Size size, ISpherePlotRendering plot, SymbolSize symbolSize)
        {
            // 80 % of the given space
            var displaySize = new Size((int)(size.Width * 0.8), (int)(size.Height * 0.8));

            // Arrange the plot in the middle of the 10 % area, starting at 10 % of the selected space
            var displayOffset = new Point(size.Width * 0.1, size.Height * 0.1);

            // Offset that by the top-left corner of the visual.
            var visualOffsetX = (RenderSize.Width - size.Width) / 2;
            var visualOffsetY = (RenderSize.Height - size.Height) / 2;
            displayOffset.Offset(visualOffsetX, visualOffsetY);

            // Layout is computed as in DrawPoleFigure. The outline is then refitted to the space,
            // so display size and offset only set the plot's projection frame.
            plot.DisplaySize = displaySize;
            plot.DisplayOffset = displayOffset;

            // If the plot yields no outline, or its bounds are empty, nothing at all is drawn: no
            // background, data, labels or highlights.
            Rect currentBounds = default(Rect);
            Rect outlineBounds = default(Rect);

            PathGeometry outlinePath = null;

            TransformGroup transform = null;
            var outlineExtremes = plot.GetOutlinePolyline(true);
            if (outlineExtremes != null && outlineExtremes.Length > 0)
            {
                var path = PoleFigureHelperLegacy.GeneratePolylinePath(outlineExtremes, true, true);

                currentBounds = path.Bounds;
                // The outline's scale factor is stored in currentScaleFactor because the data
                // render multiplies offset-relative projected points by it.
                currentScaleFactor = PoleFigureHelperLegacy.GetScaling(displaySize,
                            new Size(currentBounds.Width, currentBounds.Height));

                // Scaling about the element centre and then translating by the scaled centre shift
                // puts the outline's bounds centre at the element centre. Example: a 300x200
                // element with bounds left 100, top 40, 60 wide and 80 tall gives a shift of
                // (20,20). Scaling by s moves the bounds centre (130,80) to (150-20s,100-20s), and
                // the translation of (20s,20s) brings it to (150,100).
                var scaleTransform = new ScaleTransform(currentScaleFactor, currentScaleFactor);
                scaleTransform.CenterX = RenderSize.Width / 2;
                scaleTransform.CenterY = RenderSize.Height / 2;


                var centerShiftX = RenderSize.Width / 2 - currentBounds.Left - (currentBounds.Width / 2);
                var centerShiftY = RenderSize.Height / 2 - currentBounds.Top - (currentBounds.Height / 2);
                var translateTransform = new TranslateTransform(centerShiftX * currentScaleFactor, centerShiftY * currentScaleFactor);

                transform = new TransformGroup();
                transform.Children.Add(scaleTransform);
                transform.Children.Add(translateTransform);

                // The untransformed path is wrapped so the transform applies to it. outlineBounds
                // is then the on-screen rectangle of the scaled outline.
                outlinePath = new PathGeometry();
                outlinePath.AddGeometry(path);
                outlinePath.Transform = transform;

                outlineBounds = outlinePath.Bounds;
            }

            if (outlinePath != null && currentBounds.Width > 0 && currentBounds.Height > 0)
            {
                // Now we can use the max size we have for the displaySize.
                drawingContext.PushClip(outlinePath);

                // Fill the canvas with the background colour
                drawingContext.DrawGeometry(new SolidColorBrush(BackgroundColour), null, outlinePath);

                // Size of buffer should match the bitmap size.
                var bitmapWidth = (int)outlineBounds.Width + 1;
                // Truncating the bounds would lose the fractional edge, so one pixel is added: a
                // 120.6-wide outline gives 121. The offset is the untransformed bounds corner,
                // because a transformed point minus the transformed corner equals s times the
                // point minus the untransformed corner, which is what RenderSpherePlotData
                // computes.
                var bitmapHeight = (int)outlineBounds.Height + 1;
                var bitmapOffset = new Point(currentBounds.X, currentBounds.Y);

                if (bitmapWidth != currentDataWidth || bitmapHeight != currentDataHeight || bitmapOffset.X != currentDataOffset.X ||
                    bitmapOffset.Y != currentDataOffset.Y)
                {
                    ClearBitmap();
                }

                if (currentDataBitmap == null)
                {
                    CreateBitmap(bitmapWidth, bitmapHeight, bitmapOffset);
                }
                // Scheduled only once the bitmap matches this layout. The bitmap is then stretched
                // onto the transformed outline bounds.
                EnsureDataUpdateScheduled(plot, symbolSize, true);

                drawingContext.DrawImage(currentDataBitmap, outlineBounds);

                // Since we don´t have clipRect anymore with the outline feature, we want to pop the clip now to draw the labels.
                drawingContext.Pop();

                // Draw outline for the canvas.
                drawingContext.DrawGeometry(null, new Pen(Brushes.Black, 2), outlinePath);

                // Label positions come in the plot's untransformed frame, so they are passed
                // through the same transform to stay on the scaled outline.
                var labels = plot.GetDisplayLabels(true);
                var scaledLabels = new SphereLabel[labels.Length];
                for (var i = 0; i < labels.Length; i++)
                {
                    var point = transform.Transform(labels[i].Position);

                    scaledLabels[i] = new SphereLabel(
                        point,
                        labels[i].DisplayIndices,
                        labels[i].Alignment);
                }

                if (scaledLabels != null && scaledLabels.Length > 0 && LaueGroup > 0)
                {
                    var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
                    double dx = 0, dy = 0;
                    foreach (var label in scaledLabels)
                    {
                        // Miller labels here use ExternalLabelsColour, whereas the pole figure
                        // uses InternalLabelsColour.
                        var formattedText = MillerIndicesVisual.GetFormattedText(label.DisplayIndices, LaueGroup, false, false, true,
                                                                                 false, typeface, FontSize, new SolidColorBrush(ExternalLabelsColour), FlowDirection.LeftToRight, true);

                        if (UseFourIndices)
                        {
                            formattedText = MillerIndicesVisual.GetFormattedText(label.DisplayIndices, LaueGroup, true, false, true,
                                                                                 false, typeface, FontSize, new SolidColorBrush(ExternalLabelsColour), FlowDirection.LeftToRight, true);
                        }

                        PoleFigureHelperLegacy.LabelShift(formattedText, label.Alignment, ref dx, ref dy);

                        var shiftedPosition = new Point(label.Position.X + dx, label.Position.Y + dy);
                        drawingContext.DrawText(formattedText, new Point(shiftedPosition.X, shiftedPosition.Y));
                    }
                }

                // The highlight radius comes from the unscaled display width, while the highlight
                // positions are transformed like the outline.
                var highlightSize = plot.DisplaySize.Width / 70;
                if (HighlightedVectors != null)
                {
                    var color = this.HighlightedColour;
                    var highlight = (int)highlightSize;
                    var brush = new SolidColorBrush(this.HighlightedColour);
                    var pen = new Pen(brush, 1);

                    if (StyleOptions.GetIsViewInteractive(this))
                    {
                        var animation = new DoubleAnimation(0, highlight, new Duration(TimeSpan.FromSeconds(0.5)))
                        {
                            AutoReverse = true,
                            RepeatBehavior = RepeatBehavior.Forever
                        };

                        var animationClock = animation.CreateClock();
                        foreach (var vector in HighlightedVectors)
                        {
                            var originPoint = plot.ProjectVector(vector);
                            var displayPoint = transform.Transform(originPoint);
                            drawingContext.DrawEllipse(brush, pen, displayPoint, null, highlight,
                                                       animationClock, highlight, animationClock);
                        }
                    }
                    else
                    {
                        foreach (var vector in HighlightedVectors)
                        {
                            var originPoint = plot.ProjectVector(vector);
                            var displayPoint = transform.Transform(originPoint);
                            drawingContext.DrawEllipse(brush, pen, displayPoint, highlight, highlight);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zeroing the recorded size makes EnsureDataUpdateScheduled return early until
        /// CreateBitmap runs. Pending completions then see a mismatch and discard their buffers.
        /// </summary>
        private void ClearBitmap()
        {
            this.currentDataBitmap = null;
            this.currentDataHeight = 0;
            this.currentDataWidth = 0;
            this.currentDataOffset = new Point();
        }

        private void CreateBitmap(int width, int height, Point offset)
        {
            // At 96 dpi one pixel equals one device-independent unit. Bgra32 uses 4 bytes per
            // pixel, matching one int per pixel and the width*4 stride used when writing.
            this.currentDataBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            this.currentDataHeight = height;
            this.currentDataWidth = width;
            this.currentDataOffset = offset;
        }

        private void EnsureDataUpdateScheduled(ISpherePlotRendering spherePlot, SymbolSize symbolSize, bool immediate)
        {
            // The layout is copied into locals so a running task and its continuation keep the
            // values they started with; the continuation compares them with the fields when it
            // finishes.
            var width = this.currentDataWidth;
            var height = this.currentDataHeight;
            var offset = this.currentDataOffset;
            var scaleFactor = this.currentScaleFactor;

            // No bitmap, or a zero size, means no render pass has created one for the current
            // layout yet, so there is nothing to fill.
            if (this.currentDataBitmap == null || width == 0 || height == 0)
            {
                return;
            }

            if (StyleOptions.GetIsViewInteractive(this))
            {
                // A task starts only when data is stale, and either immediate is set or nothing is
                // outstanding.
                if ((immediate || this.renderDataTask == null) && this.renderDataRequired)
                {
                    // The previous source was already cancelled by OnRender when this call comes
                    // from a render pass. Disposing it before replacing it gives the new task its
                    // own token.
                    if (cancelTokenSource != null)
                    {
                        cancelTokenSource.Dispose();
                    }
                    cancelTokenSource = new CancellationTokenSource();

                    var token = this.cancelTokenSource.Token;
                    // Rasterising runs on the thread pool. The continuation runs on the UI
                    // scheduler captured in OnRender, because it writes to the bitmap.
                    this.renderDataTask = Task.Factory.StartNew<CachedBuffer<int>>(() => RenderSpherePlotData(spherePlot, symbolSize, width, height, offset, scaleFactor, token),

                                                                                    token, TaskCreationOptions.None, TaskScheduler.Default)
                                                                                    .ContinueWith(t => HandleRenderDataCompletion(t, spherePlot, symbolSize, width, height, offset, scaleFactor), this.scheduler);
                }
            }
            else
            {
                // Non-interactive views render on the calling thread with no cancellation and
                // write the pixels before returning. The using block disposes the buffer
                // afterwards; a null result from a memory failure leaves the bitmap unchanged.
                using (var dataBuffer = this.RenderSpherePlotData(spherePlot, symbolSize, width, height, offset, scaleFactor, CancellationToken.None))
                {
                    if (dataBuffer != null)
                    {
                        this.currentDataBitmap.WritePixels(new Int32Rect(0, 0, width, height), dataBuffer.Data, width * 4, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Fills a width*height int buffer from BufferManager and marks one pixel square per data
        /// point. It returns null after reporting a memory failure and rethrows cancellation after
        /// disposing the buffer, so the caller either gets a filled buffer or nothing to release.
        /// </summary>
        private CachedBuffer<int> RenderSpherePlotData(ISpherePlotRendering spherePlot, SymbolSize symbolSize, int width, int height, Point offset, double scaleFactor, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            CachedBuffer<int> dataBuffer = null;
            try
            {
                dataBuffer = BufferManager<int>.Default.GetBuffer(width * height, true);

                // Cleared before iterating, so a data change arriving during this pass sets the
                // flag again. The completion handler then starts another pass.
                renderDataRequired = false;

                // As a Bgra32 pixel in a little-endian int this is alpha 255 with zero colour
                // channels: opaque black.
                var intenisty = unchecked((int)0xFF000000);

                var markerRadius = 0;
                if (symbolSize == SymbolSize.Tiny)
                {
                    markerRadius = 1;
                }
                if (symbolSize == SymbolSize.Small)
                {
                    markerRadius = 2;
                }

                var index = 0;
                foreach (var point3D in spherePlot.Data)
                {
                    var projectedPoint = spherePlot.ProjectVector(point3D);
                    // Projected points are in visual coordinates, so the bitmap offset is
                    // subtracted and the scale applied. Example: offset (70,20), scale 1,
                    // projection (100.7,30.2) gives pixel (30,10) and index 10*160+30 = 1630 in a
                    // 160-wide bitmap.
                    var drawPointX = (int)((projectedPoint.X - offset.X) * scaleFactor);
                    var drawPointY = (int)((projectedPoint.Y - offset.Y) * scaleFactor);

                    for (var dptY = drawPointY - markerRadius; dptY <= drawPointY + markerRadius; ++dptY)
                    {
                        for (var dptX = drawPointX - markerRadius; dptX <= drawPointX + markerRadius; ++dptX)
                        {
                            index = dptY * width + dptX;

                            // Only indices that fall inside the whole buffer are written; others
                            // are skipped.
                            if (index >= 0 && index < dataBuffer.Data.Length)
                            {
                                // Checking the token for every written pixel lets a render
                                // superseded by OnRender stop quickly.
                                token.ThrowIfCancellationRequested();
                                dataBuffer.Data[index] = intenisty;
                            }
                        }
                    }
                }

                return dataBuffer;
            }
            catch (OperationCanceledException)
            {
                // A cancelled render releases its buffer itself, because the completion handler
                // only disposes results from completed tasks.
                dataBuffer?.Dispose();
                throw;
            }
            catch (InsufficientMemoryException e)
            {
                // Out of memory is reported and turned into a null result. Both callers treat null
                // as nothing to write.
                HandleInsufficientMemoryInRender(e);
                return null;
            }
        }

        /// <summary>
        /// Logs a warning and publishes one warning notification, using this class's sender id and
        /// the insufficient-memory code, with a localised display string. The publisher is disposed
        /// after sending.
        /// </summary>
        private static void HandleInsufficientMemoryInRender(InsufficientMemoryException ex)
        {
            Log.Warn("Insufficient memory to render pole figure.", ex);
            using (var notifier = new NotificationPublisher())
            {
                var notification = new NotificationDataPublished(SpherePlotVisual.NotificationSenderId, SpherePlotVisual.InsufficientMemoryForRender,
                    new DisplayString(() => Properties.Resources.LowMemoryInPoleFigureRendering),
                    "Unable to render view of pole figure due to lack of memory.",
                    Severity.Warning);
                notifier.SendNotification(notification);
            }
        }

        /// <summary>
        /// Runs on the UI scheduler after each background render, whether it completed, was
        /// cancelled or faulted.
        /// </summary>
        private void HandleRenderDataCompletion(Task<CachedBuffer<int>> previousTask, ISpherePlotRendering spherePlot, SymbolSize symbolSize, int width, int height, Point offset, double scaleFactor)
        {
            try
            {
                // Pixels are written only when the task completed with a buffer, the captured
                // size, offset and scale still match the current bitmap, and the buffer holds at
                // least width*height values.
                if (previousTask.Status == TaskStatus.RanToCompletion && previousTask.Result != null && width == currentDataWidth && height == currentDataHeight &&
                    offset.X == currentDataOffset.X && offset.Y == currentDataOffset.Y && scaleFactor == currentScaleFactor && previousTask.Result.Data.Length > 0 && previousTask.Result.Data.Length >= width * height)
                {
                        currentDataBitmap.WritePixels(new Int32Rect(0, 0, width, height), previousTask.Result.Data, width * 4, 0);
                }
            }
            finally
            {
                // Status is checked before Result is read, because a cancelled or faulted task has
                // no buffer to release.
                if (previousTask.Status == TaskStatus.RanToCompletion && previousTask.Result != null)
                {

                    previousTask.Result.Dispose();
                }
                // Clearing the task before rescheduling lets the next call start a render. Another
                // pass runs only if renderDataRequired was set again while this one ran.
                this.renderDataTask = null;
                this.EnsureDataUpdateScheduled(spherePlot, symbolSize, true);
            }

        }
        #region Dispose pattern methods.

        /// <summary>
        /// Standard dispose entry point. The finaliser is suppressed after the managed cleanup.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Runs its cleanup once, guarded by the disposed flag: it disposes the token source and
        /// removes the plot subscriptions. The bitmap fields are left as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed == false)
            {
                // Release _managed_ resources.
                if (disposing == true)
                {
                    if (cancelTokenSource != null)
                    {
                        cancelTokenSource.Dispose();
                        cancelTokenSource = null;
                    }
                    UnsubscribeFromSpherePlotEvents();
                }

                this.disposed = true;
            }
        }

        #endregion
    }
}
