/*
 * Draws a horizontal base-10 logarithmic scale around a templated progress bar whose Minimum,
 * Maximum and Value hold log10 of the displayed numbers. Setting Minimum or Maximum rounds them to
 * decade-based limits kept in absoluteMinimum and absoluteMaximum, and copies their logarithms to
 * the bar once it exists; CurrentValue changes likewise move the bar to log10 of the value. On
 * Loaded the template parts are fetched, the stored limits and value are pushed to the bar, and
 * the text block is bound to CurrentValue. OnRender walks from absoluteMinimum to absoluteMaximum
 * drawing labelled decade ticks and in-between ticks, then one vertical marker per MaximumSpeeds
 * entry.
 */
namespace NORVOLOR.Mustang.Controls;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using log4net;
using log4net.Util;
using NORVOLOR.Mustang.Controls.Utilities;

public class LogarithmicScale : Control
{
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Cached template parts, null until InitializeMembers finds them after Loaded.
    /// </summary>
    private ProgressBar progressBar;

    private const string ProgressBarName = "PART_ProgressBar";

    private TextBlock textBlockCurrent;

    private const string TextBlockCurrentName = "PART_TextBlockCurrent";

    /// <summary>
    /// Lower limit in plain units, a power of ten for positive Minimum values; zero means the
    /// limits have not been computed yet.
    /// </summary>
    private double absoluteMaximum;

    /// <summary>
    /// Upper limit in plain units: Maximum rounded up to a whole multiple of its leading decade.
    /// </summary>
    private double absoluteMinimum;

    /// <summary>
    /// Each change calls CurrentValueChanged, which moves the bar to log10 of the new value.
    /// </summary>
    public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register("CurrentValue", typeof(double), typeof(LogarithmicScale), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, CurrentValueChanged));

    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(LogarithmicScale), new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, LimitsChangedCallback));

    /// <summary>
    /// Minimum and Maximum share LimitsChangedCallback, so setting either one recomputes both
    /// absolute limits.
    /// </summary>
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(LogarithmicScale), new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, LimitsChangedCallback));

    public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(string), typeof(LogarithmicScale), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty CurrentMaximumSpeedProperty = DependencyProperty.Register("CurrentMaximumSpeed", typeof(double), typeof(LogarithmicScale), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// A redraw follows only when a new collection is assigned; changing the items of the same
    /// collection does not trigger one.
    /// </summary>
    public static readonly DependencyProperty MaximumSpeedsProperty = DependencyProperty.Register("MaximumSpeeds", typeof(IReadOnlyCollection<int>), typeof(LogarithmicScale), new FrameworkPropertyMetadata(default(IReadOnlyCollection<int>), FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty MainBrushProperty = DependencyProperty.Register("MainBrush", typeof(Brush), typeof(LogarithmicScale), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

    public double CurrentValue
    {
        get
        {
            return (double)GetValue(CurrentValueProperty);
        }
        set
        {
            SetValue(CurrentValueProperty, value);
        }
    }

    public double Maximum
    {
        get
        {
            return (double)GetValue(MaximumProperty);
        }
        set
        {
            SetValue(MaximumProperty, value);
        }
    }

    public double Minimum
    {
        get
        {
            return (double)GetValue(MinimumProperty);
        }
        set
        {
            SetValue(MinimumProperty, value);
        }
    }

    public string? Unit
    {
        get
        {
            return (string?)GetValue(UnitProperty);
        }
        set
        {
            SetValue(UnitProperty, value);
        }
    }

    public double CurrentMaximumSpeed
    {
        get
        {
            return (double)GetValue(CurrentMaximumSpeedProperty);
        }
        set
        {
            SetValue(CurrentMaximumSpeedProperty, value);
        }
    }

    public IReadOnlyCollection<int>? MaximumSpeeds
    {
        get
        {
            return GetValue(MaximumSpeedsProperty) as IReadOnlyCollection<int>;
        }
        set
        {
            SetValue(MaximumSpeedsProperty, value);
        }
    }

    public Brush MainBrush
    {
        get
        {
            return (Brush)GetValue(MainBrushProperty);
        }
        set
        {
            SetValue(MainBrushProperty, value);
        }
    }

    /// <summary>
    /// Template parts exist only after the template is applied, so setup waits for Loaded.
    /// </summary>
    public LogarithmicScale()
    {
        Loaded += OnLoaded;
    }

    /// <summary>
    /// Points the default style key at this type so the theme template supplying PART_ProgressBar
    /// and PART_TextBlockCurrent is used.
    /// </summary>
    static LogarithmicScale()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(LogarithmicScale), new FrameworkPropertyMetadata(typeof(LogarithmicScale)));
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // If a template part is missing, no binding is made.
        if (!InitializeMembers())
        {
            return;
        }

        // Unit is read once here and baked into the format string, so a later Unit change does not
        // alter the text.
        Bind(textBlockCurrent, TextBlock.TextProperty, this, "CurrentValue", BindingMode.OneWay, UpdateSourceTrigger.PropertyChanged, DoubleValueToDisplayDoubleValueConverter.Default, "{0} " + Unit);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        // Tick positions depend on the bar's range and width, so nothing is drawn until the
        // template is loaded.
        if (progressBar == null)
        {
            Log.Error("No Progress Bar found");
            return;
        }

        // tick walks in plain units, step is the spacing inside the current decade (multiplied by
        // ten at each decade), and nextDecade is the next power of ten that gets a major tick.
        double tick = absoluteMinimum;
        double step = absoluteMinimum / 10.0;
        double nextDecade = tick;
        Log.DebugExt(() => FormattableString.Invariant($"OnRender Min {absoluteMinimum}; Max {absoluteMaximum}"));
        while (tick < absoluteMaximum)
        {
            // With limits 0.1 and 300 this gives major ticks at 0.1, 1, 10 and 100 and minor ticks
            // at 0.2–0.9, 2–9, 20–90 and 200; snapping tick to nextDecade removes the
            // floating-point drift from summing 0.1 steps so 1 lands exactly.
            if (Math.Abs(nextDecade - tick) <= 0.001)
            {
                tick = nextDecade;
                AddTick(drawingContext, tick, major: true);
                step *= 10.0;
                nextDecade *= 10.0;
            }
            else
            {
                AddTick(drawingContext, tick, major: false);
            }

            tick += step;
        }

        // After the loop tick has reached or passed absoluteMaximum; in the example it is 300,
        // drawn minor because it is not a decade.
        AddTick(drawingContext, tick, tick == nextDecade);
        AddMaximumTicks(drawingContext);
    }

    /// <summary>
    /// Maps a plain value to an x position from its log10 offset above the bar's Minimum, keeping a
    /// 1-pixel inset on each side; for a 202-pixel bar spanning -1 to 2.477, the value 1 lands at 1
    /// × 200 / 3.477 + 1 ≈ 58.5.
    /// </summary>
    private void AddTick(DrawingContext drawingContext, double currentTick, bool major)
    {
        double logRange = progressBar.Maximum - progressBar.Minimum;
        double pixelsPerDecade = (progressBar.ActualWidth - 2.0) / logRange;
        double logOffset = Math.Log10(currentTick) - progressBar.Minimum;
        double position = logOffset * pixelsPerDecade + 1.0;
        if (major)
        {
            AddTextTick(drawingContext, currentTick, position);
        }

        AddLineTick(drawingContext, position, major);
    }

    private void AddTextTick(DrawingContext drawingContext, double currentTick, double currentTickPosition)
    {
        // Labels below 1 get one fixed decimal; others use the default number format.
        string text = Math.Round(currentTick, 2) < 1.0 ? currentTick.ToString("F1", CultureInfo.CurrentCulture) : currentTick.ToString(CultureInfo.CurrentCulture);
        Brush brush = MainBrush;
        FormattedText formattedText = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12.0, brush, 1.0);
        double left = currentTickPosition;
        // Centres the label on its tick unless the tick lies within one label width of the left
        // edge, where the label starts at the tick; a label still starting past the bar's width
        // moves one more full width left.
        if (left > formattedText.Width)
        {
            left -= formattedText.Width / 2.0;
        }

        if (left > progressBar.ActualWidth)
        {
            left -= formattedText.Width;
        }

        drawingContext.DrawText(formattedText, new Point(left, 1.0));
    }

    private void AddLineTick(DrawingContext drawingContext, double currentTickPosition, bool major)
    {
        Log.DebugExt(() => FormattableString.Invariant($"Add line tick {currentTickPosition} - Max {progressBar.ActualWidth}"));
        // Major ticks run from y 17 to 30 and minor ones from 24 to 30, below labels drawn at y 1;
        // positions at or past the bar's width are skipped.
        int top = major ? 17 : 24;
        int bottom = 30;
        if (currentTickPosition < progressBar.ActualWidth)
        {
            Pen pen = new Pen(MainBrush, 1.0);
            drawingContext.DrawLine(pen, new Point(currentTickPosition, top), new Point(currentTickPosition, bottom));
        }
    }

    /// <summary>
    /// Each value becomes a vertical line over the bar's height at the bottom of the control, 1
    /// pixel yellow, or 3 pixels in MainBrush for the entry equal to CurrentMaximumSpeed.
    /// </summary>
    private void AddMaximumTicks(DrawingContext drawingContext)
    {
        if (MaximumSpeeds == null)
        {
            return;
        }

        double logRange = progressBar.Maximum - progressBar.Minimum;
        double pixelsPerDecade = (progressBar.ActualWidth - 2.0) / logRange;
        foreach (double maximumSpeed in MaximumSpeeds)
        {
            double logOffset = Math.Log10(maximumSpeed) - progressBar.Minimum;
            double position = logOffset * pixelsPerDecade + 1.0;
            double top = ActualHeight - progressBar.ActualHeight;
            if (position < progressBar.ActualWidth)
            {
                Pen pen = new Pen(new SolidColorBrush(Colors.Yellow), 1.0);
                if (maximumSpeed == CurrentMaximumSpeed)
                {
                    pen.Thickness = 3.0;
                    pen.Brush = MainBrush;
                }

                drawingContext.DrawLine(pen, new Point(position, top), new Point(position, ActualHeight));
            }
        }
    }

    /// <summary>
    /// Returns false when a part is missing so OnLoaded skips binding; the zero checks skip limits
    /// not yet computed and a zero value, whose logarithm is negative infinity.
    /// </summary>
    private bool InitializeMembers()
    {
        try
        {
            progressBar = LoadOrReturn(progressBar, "PART_ProgressBar");
            if (absoluteMinimum != 0.0)
            {
                progressBar.Minimum = Math.Log10(absoluteMinimum);
            }

            if (absoluteMaximum != 0.0)
            {
                progressBar.Maximum = Math.Log10(absoluteMaximum);
            }

            if (CurrentValue != 0.0)
            {
                progressBar.Value = Math.Log10(CurrentValue);
            }

            textBlockCurrent = LoadOrReturn(textBlockCurrent, "PART_TextBlockCurrent");
            return true;
        }
        catch (ArgumentNullException exception)
        {
            Log.Error("Failed to Initialise Memebers", exception);
            return false;
        }
    }

    /// <summary>
    /// Returns the cached part or looks it up in the applied template; a missing part raises
    /// ArgumentNullException, which InitializeMembers catches.
    /// </summary>
    private T LoadOrReturn<T>(T? variable, string templateChildName)
    {
        if (variable == null)
        {
            variable = (T?)(object?)GetTemplateChild(templateChildName);
            if (variable == null)
            {
                throw new ArgumentNullException($"{templateChildName} not found");
            }
        }

        return variable;
    }

    /// <summary>
    /// Builds in code the equivalent of a XAML Binding with the given mode, trigger, converter and
    /// format.
    /// </summary>
    private static void Bind(DependencyObject target, DependencyProperty property, object source, string path, BindingMode mode = BindingMode.OneWay, UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.PropertyChanged, IValueConverter? converter = null, string stringFormat = "")
    {
        Binding binding = new Binding();
        binding.Source = source;
        binding.Path = new PropertyPath(path, Array.Empty<object>());
        binding.Mode = mode;
        binding.UpdateSourceTrigger = updateSourceTrigger;
        binding.Converter = converter;
        binding.StringFormat = stringFormat;
        BindingOperations.SetBinding(target, property, binding);
    }

    private static void CurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is LogarithmicScale logarithmicScale)
        {
            double newValue = (double)e.NewValue;
            logarithmicScale.CurrentValueChanged(newValue);
        }
    }

    private void CurrentValueChanged(double newValue)
    {
        // Before Loaded the value is applied later by InitializeMembers; zero is ignored because
        // log10(0) is negative infinity, so the bar keeps its previous position.
        if (progressBar == null)
        {
            return;
        }

        if (newValue == 0.0)
        {
            return;
        }

        progressBar.Value = Math.Log10(newValue);
    }

    private static void LimitsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Recomputes the limits when Minimum or Maximum is set.
        if (d is LogarithmicScale logarithmicScale && e.NewValue != e.OldValue)
        {
            logarithmicScale.LimitsChanged();
        }
    }

    private void LimitsChanged()
    {
        SetAbsoluteMinimum(Minimum);
        SetAbsoluteMaximum(Maximum);
        // The bar constrains Value to its current range, so the value is reapplied after the range
        // moves; InvalidateVisual then redraws ticks for the new limits.
        if (progressBar != null && CurrentValue != 0.0)
        {
            progressBar.Value = Math.Log10(CurrentValue);
        }

        InvalidateVisual();
    }

    /// <summary>
    /// Rounds down to a power of ten: 0.5 gives exponent -1, bar Minimum -1 and absoluteMinimum
    /// 0.1; zero becomes 0.1 because log10(0) is negative infinity.
    /// </summary>
    private void SetAbsoluteMinimum(double value)
    {
        if (value == 0.0)
        {
            Log.Debug("Minimum is zero so set to 0.1");
            value = 0.1;
        }

        double exponent = Math.Floor(Math.Log10(value));
        if (progressBar != null)
        {
            progressBar.Minimum = exponent;
        }

        absoluteMinimum = Math.Pow(10.0, exponent);
    }

    /// <summary>
    /// Rounds up to a multiple of the leading decade: 250 gives decade 100, rounded 300 and bar
    /// Maximum log10(300) ≈ 2.477, while 1000 stays 1000; zero becomes 100.
    /// </summary>
    private void SetAbsoluteMaximum(double value)
    {
        if (value == 0.0)
        {
            Log.Debug("Maximum is zero so set to 100");
            value = 100.0;
        }

        double decade = Math.Pow(10.0, Math.Floor(Math.Log10(value)));
        double roundedMaximum = Math.Ceiling(value / decade) * decade;
        if (progressBar != null)
        {
            progressBar.Maximum = Math.Log10(roundedMaximum);
        }

        absoluteMaximum = roundedMaximum;
    }
}
