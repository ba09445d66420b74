/*
 * A templated WPF control that holds histogram chart settings as dependency properties: the
 * entries, axis extents and titles, colours, and a weighting flag. Its template must supply a
 * DataGraph named PART_Chart. Once that template is applied, the control subscribes to the chart
 * viewport's PropertyChanged. When the visible rectangle changes through coercion, the control
 * copies that rectangle's X range into CurrentXAxisMin and CurrentXAxisMax. As a graph host it
 * exposes the chart. It can also render itself to a bitmap, using its own bounds measured in its
 * parent's coordinates.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using log4net;
using Microsoft.Research.DynamicDataDisplay;

namespace NORVOLOR.Mustang.Controls
{
    public class Histogram : Control, IGraphHost, IRenderable
    {
        /// <summary>
        /// Subscription to the chart viewport's PropertyChanged, created in OnApplyTemplate. Its
        /// null check there keeps a re-applied template from subscribing a second time.
        /// </summary>
        private IDisposable viewportPropertyChanged;

        public Color GridLinesStroke
        {
            get => (Color)GetValue(GridLinesStrokeProperty);
            set => SetValue(GridLinesStrokeProperty, value);
        }

        /// <summary>
        /// Like the other Color properties registered with an empty PropertyMetadata, this defaults
        /// to default(Color) until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty GridLinesStrokeProperty;

        public Color AxisTextStroke
        {
            get => (Color)GetValue(AxisTextStrokeProperty);
            set => SetValue(AxisTextStrokeProperty, value);
        }

        public static readonly DependencyProperty AxisTextStrokeProperty;

        /// <summary>
        /// Entries to plot. The default is null, and this class does no work when the value
        /// changes.
        /// </summary>
        public static readonly DependencyProperty HistogramDataProperty;


        public IEnumerable<HistogramEntry> HistogramData
        {
            get => (IEnumerable<HistogramEntry>)GetValue(HistogramDataProperty);
            set => SetValue(HistogramDataProperty, value);
        }

        public static readonly DependencyProperty XAxisTitleProperty;

        public string XAxisTitle
        {
            get => (string)GetValue(XAxisTitleProperty);
            set => SetValue(XAxisTitleProperty, value);
        }

        public static readonly DependencyProperty YAxisTitleProperty;

        public string YAxisTitle
        {
            get => (string)GetValue(YAxisTitleProperty);
            set => SetValue(YAxisTitleProperty, value);
        }


        /// <summary>
        /// This and the other three axis extents default to 0.0 and bind two-way by default, so a
        /// binding without an explicit Mode also writes changes back to its source.
        /// </summary>
        public static readonly DependencyProperty XAxisMinProperty;

        public double XAxisMin
        {
            get => (double)GetValue(XAxisMinProperty);
            set => SetValue(XAxisMinProperty, value);
        }


        public static readonly DependencyProperty XAxisMaxProperty;

        public double XAxisMax
        {
            get => (double)GetValue(XAxisMaxProperty);
            set => SetValue(XAxisMaxProperty, value);
        }


        public static readonly DependencyProperty YAxisMaxProperty;

        public double YAxisMax
        {
            get => (double)GetValue(YAxisMaxProperty);
            set => SetValue(YAxisMaxProperty, value);
        }

        public static readonly DependencyProperty YAxisMinProperty;

        public double YAxisMin
        {
            get => (double)GetValue(YAxisMinProperty);
            set => SetValue(YAxisMinProperty, value);
        }

        /// <summary>
        /// The only property registered in a field initializer. It defaults to true and is not read
        /// anywhere in this class.
        /// </summary>
        public static readonly DependencyProperty CanUserInteractProperty = 
            DependencyProperty.Register("CanUserInteract", typeof(bool), typeof(Histogram), new PropertyMetadata(true));

        public bool CanUserInteract
        {
            get => (bool)GetValue(CanUserInteractProperty);
            set => SetValue(CanUserInteractProperty, value);
        }


        public static readonly DependencyProperty BarFillProperty;

        public Color BarFill
        {
            get => (Color)GetValue(BarFillProperty);
            set => SetValue(BarFillProperty, value);
        }

        public static readonly DependencyProperty BarStrokeProperty;

        public Color BarStroke
        {
            get => (Color)GetValue(BarStrokeProperty);
            set => SetValue(BarStrokeProperty, value);
        }

        public static readonly DependencyProperty AxisTicksStrokeProperty;

        public Color AxisTicksStroke
        {
            get => (Color)GetValue(AxisTicksStrokeProperty);
            set => SetValue(AxisTicksStrokeProperty, value);
        }

        /// <summary>
        /// Defaults to double.MaxValue while CurrentXAxisMax defaults to double.MinValue. Until the
        /// viewport reports its first coerced range, Min is therefore greater than Max.
        /// </summary>
        public static readonly DependencyProperty CurrentXAxisMinProperty;

        public double CurrentXAxisMin
        {
            get => (double) GetValue(CurrentXAxisMinProperty);
            set => SetValue(CurrentXAxisMinProperty, value);
        }

        public static readonly DependencyProperty CurrentXAxisMaxProperty;

        public double CurrentXAxisMax
        {
            get => (double)GetValue(CurrentXAxisMaxProperty);
            set => SetValue(CurrentXAxisMaxProperty, value);
        }

        /// <summary>
        /// Defaults to false. This is a separate property from HistogramSeries.ShowWeightedValues,
        /// and this class does not link the two.
        /// </summary>
        public static readonly DependencyProperty ShowWeightedValuesProperty;

        public bool ShowWeightedValues
        {
            get => (bool)GetValue(ShowWeightedValuesProperty);
            set => SetValue(ShowWeightedValuesProperty, value);
        }

        /// <summary>
        /// Registers every property except CanUserInteract, which its field initializer has already
        /// registered before this body runs.
        /// </summary>
        static Histogram()
        {
            HistogramDataProperty = DependencyProperty.Register("HistogramData",
                typeof(IEnumerable<HistogramEntry>),
                typeof(Histogram),
                new PropertyMetadata(null));

            XAxisMinProperty = DependencyProperty.Register("XAxisMin", typeof(double),
                typeof(Histogram), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            XAxisMaxProperty = DependencyProperty.Register("XAxisMax", typeof(double),
                typeof(Histogram), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            YAxisMinProperty = DependencyProperty.Register("YAxisMin", typeof(double),
                typeof(Histogram), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            YAxisMaxProperty = DependencyProperty.Register("YAxisMax", typeof(double),
                typeof(Histogram), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            BarFillProperty = DependencyProperty.Register("BarFill",
                typeof(Color),
                typeof(Histogram),
                new PropertyMetadata());

            BarStrokeProperty = DependencyProperty.Register(
                "BarStroke",
                typeof(Color),
                typeof(Histogram),
                new PropertyMetadata());

            AxisTicksStrokeProperty = DependencyProperty.Register("AxisTicksStroke",
                typeof(Color),
                typeof(Histogram),
                new PropertyMetadata());

            XAxisTitleProperty = DependencyProperty.Register("XAxisTitle",
                typeof(string),
                typeof(Histogram),
                new PropertyMetadata(null)
                );

            YAxisTitleProperty = DependencyProperty.Register("YAxisTitle",
                typeof(string),
                typeof(Histogram),
                new PropertyMetadata(null));

            GridLinesStrokeProperty = DependencyProperty.Register("GridLinesStroke",
                typeof(Color),
                typeof(Histogram),
                new PropertyMetadata());


            AxisTextStrokeProperty = DependencyProperty.Register("AxisTextStroke",
                typeof(Color),
                typeof(Histogram),
                new PropertyMetadata());

            ShowWeightedValuesProperty = DependencyProperty.Register("ShowWeightedValues",
                typeof(bool),
                typeof(Histogram),
                new PropertyMetadata());

            CurrentXAxisMinProperty = DependencyProperty.Register("CurrentXAxisMin",
                typeof(double),
                typeof(Histogram),
                new PropertyMetadata(double.MaxValue));

            CurrentXAxisMaxProperty = DependencyProperty.Register("CurrentXAxisMax",
                typeof(double),
                typeof(Histogram),
                new PropertyMetadata(double.MinValue));

            // Makes WPF look up the default style keyed by the Histogram type rather than by
            // Control. That style is what provides the template containing PART_Chart.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Histogram), new FrameworkPropertyMetadata(typeof(Histogram)));
        }

        /// <summary>
        /// Remains null before the template is applied, and also when the template has no
        /// PART_Chart of type DataGraph.
        /// </summary>
        private DataGraph mainGraph;

        public override void OnApplyTemplate()
        {
            // The "as" cast gives null for a missing part or for one of a different type. The
            // later code checks for that rather than throwing.
            mainGraph = GetTemplateChild("PART_Chart") as DataGraph;

            base.OnApplyTemplate();

            // Subscribes at most once per instance, and only when the chart part exists.
            if (mainGraph != null && viewportPropertyChanged == null)
            {
                // FromEventPattern attaches the handler on Subscribe. Disposing the stored
                // subscription detaches it again.
                viewportPropertyChanged =
                    Observable.FromEventPattern<ExtendedPropertyChangedEventArgs>(
                        eh => mainGraph.Viewport.PropertyChanged += eh,
                        eh => mainGraph.Viewport.PropertyChanged -= eh)
                        .Subscribe(OnViewportPropertyChanged);
            }
        }

        /// <summary>
        /// Null until a template containing PART_Chart has been applied.
        /// </summary>
        public IGraph Graph => mainGraph;

        /// <summary>
        /// Parent must be null or a UIElement, because the direct cast throws for any other parent
        /// type. Without a parent, the bounds stay in the control's own coordinates.
        /// </summary>
        public BitmapSource RenderBitmapSource(bool withBackground)
        {
            var parent = (UIElement)Parent;
            // The rectangle starts at (0,0) with the rendered size. For a 200×100 control placed
            // at (10,20) in its parent, the corners translate to (10,20) and (210,120).
            var bounds = new Rect(RenderSize);
            var boundsTopLeft = bounds.TopLeft;
            var boundsBottomRight = bounds.BottomRight;

            if (parent != null)
            {
                boundsTopLeft = TranslatePoint(boundsTopLeft, parent);
                boundsBottomRight = TranslatePoint(boundsBottomRight, parent);
            }

            var actualBounds = new Rect(boundsTopLeft, boundsBottomRight);
            // The int casts truncate, so X = 10.7 becomes 10, and a width of 199.6 becomes 199.
            var intRect = new Int32Rect((int)actualBounds.X, (int)actualBounds.Y, 
                (int)actualBounds.Width, (int)actualBounds.Height);

            // Passes this control and the computed pixel rectangle, in parent coordinates, to the
            // helper.
            return GraphScreenshotHelper.CreateScreenshot(this, intRect, withBackground);
        }

        /// <summary>
        /// Ignores every viewport property except Visible. It copies the X range only when the
        /// current Visible value comes from coercion, so directly set values leave CurrentXAxisMin
        /// and CurrentXAxisMax unchanged.
        /// </summary>
        private void OnViewportPropertyChanged(System.Reactive.EventPattern<ExtendedPropertyChangedEventArgs> e)
        {
            if (e.EventArgs.PropertyName == nameof(Viewport2D.Visible))
            {
                Viewport2D viewport = mainGraph.Viewport;
                var valueSource = DependencyPropertyHelper.GetValueSource(viewport,
                    Viewport2D.VisibleProperty);

                if (valueSource.IsCoerced)
                {
                    CurrentXAxisMin = viewport.Visible.XMin;
                    CurrentXAxisMax = viewport.Visible.XMax;
                }
            }
        }

    }
}
