using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay;
using NORVOLOR.Mustang.Data.Linescan;

namespace NORVOLOR.Mustang.Controls.Linescan
{
    /// <summary>
    /// A viewer of lines on a chart plotter (the template part PART_Plotter): its value axis
    /// title and the interaction tool (a plotter child, such as the info cursor) it puts on the
    /// plotter.
    /// </summary>
    [TemplatePart(Name = "PART_Plotter", Type = typeof(ChartPlotter))]
    public abstract class LineViewerBase : Control
    {
        /// <summary>The tool on the plotter, an IPlotterElement.</summary>
        public static readonly DependencyProperty InteractionToolProperty = DependencyProperty.Register(
            "InteractionTool", typeof(object), typeof(LineViewerBase), new PropertyMetadata(null, OnInteractionToolChanged));

        /// <summary>The title of the value axis.</summary>
        public static readonly DependencyProperty VerticalAxisTitleProperty = DependencyProperty.Register(
            "VerticalAxisTitle", typeof(string), typeof(LineViewerBase), new PropertyMetadata(null, OnVerticalAxisTitleChanged));

        private readonly VerticalAxisTitle verticalAxisTitle = new VerticalAxisTitle();

        /// <summary>Gets or sets the tool on the plotter.</summary>
        public object InteractionTool
        {
            get => GetValue(InteractionToolProperty);
            set => SetValue(InteractionToolProperty, value);
        }

        /// <summary>Gets or sets the title of the value axis.</summary>
        public string VerticalAxisTitle
        {
            get => (string)GetValue(VerticalAxisTitleProperty);
            set => SetValue(VerticalAxisTitleProperty, value);
        }

        /// <summary>Gets the plotter of the template, once it is applied.</summary>
        public ChartPlotter Plotter { get; private set; }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Plotter = GetTemplateChild("PART_Plotter") as ChartPlotter;
            if (Plotter == null)
            {
                return;
            }
            verticalAxisTitle.Content = VerticalAxisTitle;
            Plotter.Children.Add(verticalAxisTitle);
            if (InteractionTool is IPlotterElement tool)
            {
                Plotter.Children.Add(tool);
            }
        }

        /// <summary>Makes the viewer ready to draw outside a window, as for an export.</summary>
        public virtual void PerformLoad()
        {
            ApplyTemplate();
            Plotter?.FitToView();
        }

        private static void OnInteractionToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var plotter = ((LineViewerBase)d).Plotter;
            if (plotter == null)
            {
                return;
            }
            if (e.OldValue is IPlotterElement oldTool)
            {
                plotter.Children.Remove(oldTool);
            }
            if (e.NewValue is IPlotterElement newTool)
            {
                plotter.Children.Add(newTool);
            }
        }

        private static void OnVerticalAxisTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LineViewerBase)d).verticalAxisTitle.Content = e.NewValue;
        }
    }

    /// <summary>
    /// A viewer of one linescan: its values along the line, in micrometres from the start.
    /// </summary>
    public abstract class LinescanViewerBase : LineViewerBase
    {
        /// <summary>The linescan shown.</summary>
        public static readonly DependencyProperty LinescanProperty = DependencyProperty.Register(
            "Linescan", typeof(LinescanData), typeof(LinescanViewerBase), new PropertyMetadata(null, OnLinescanChanged));

        /// <summary>Gets or sets the linescan shown.</summary>
        public LinescanData Linescan
        {
            get => (LinescanData)GetValue(LinescanProperty);
            set => SetValue(LinescanProperty, value);
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            AddLineToPlotter(Linescan);
        }

        /// <summary>Draws a linescan on the plotter, in its colour and thickness, and fits the view to it.</summary>
        protected virtual void AddLineToPlotter(LinescanData linescan)
        {
            if (Plotter == null || linescan == null)
            {
                return;
            }
            var view = new LinescanView(linescan, Dispatcher);
            var graph = new LineGraph { DataSource = view, LinePen = view.LinePen };
            Viewport2D.SetContentBounds(graph, view.CalculateDataBounds());
            Plotter.Children.Add(graph);
            Plotter.FitToView();
        }

        private void RemoveLinesFromPlotter()
        {
            foreach (var graph in Plotter?.Children.OfType<LineGraph>().Where(g => g.DataSource is LinescanView).ToList() ?? Enumerable.Empty<LineGraph>().ToList())
            {
                Plotter.Children.Remove(graph);
                ((LinescanView)graph.DataSource).Dispose();
            }
        }

        private static void OnLinescanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (LinescanViewerBase)d;
            viewer.RemoveLinesFromPlotter();
            viewer.AddLineToPlotter(e.NewValue as LinescanData);
        }
    }

    /// <summary>
    /// The linescan viewer.
    /// </summary>
    public class LinescanViewer : LinescanViewerBase
    {
        static LinescanViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinescanViewer), new FrameworkPropertyMetadata(typeof(LinescanViewer)));
        }
    }
}
