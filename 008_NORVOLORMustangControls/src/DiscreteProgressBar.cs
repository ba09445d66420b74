namespace NORVOLOR.Mustang.Controls;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// ProgressBar which has no rounded end and all the inner segments are separated
/// </summary>
public class DiscreteProgressBar : ProgressBar
{
    /// <summary>
    /// Subtracted from every tile width so adjacent tiles never touch even when TileSpacing is 0.
    /// </summary>
    private const int MarginPixelsPerTile = 2;

    /// <summary>
    /// Identifies the <see cref="TileWidth"/> dependency property. This field is read-only.
    /// </summary>
    public static readonly DependencyProperty TileWidthProperty =
        DependencyProperty.Register("TileWidth", typeof(double), typeof(DiscreteProgressBar),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, null, CoerceTileWidth));


    /// <summary>
    /// Identifies the <see cref="TileHeight"/> dependency property. This field is read-only.
    /// </summary>
    public static readonly DependencyProperty TileHeightProperty =
        DependencyProperty.Register("TileHeight", typeof(double), typeof(DiscreteProgressBar), new PropertyMetadata(0.0));

    /// <summary>
    /// Identifies the <see cref="TileSpacing"/> dependency property. This field is read-only.
    /// </summary>
    public static readonly DependencyProperty TileSpacingProperty =
        DependencyProperty.Register("TileSpacing", typeof(decimal), typeof(DiscreteProgressBar),
            new FrameworkPropertyMetadata(0.1m, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Identifies the <see cref="TileSeparation"/> dependency property. This field is read-only.
    /// </summary>
    public static readonly DependencyProperty TileSeparationProperty =
        DependencyProperty.Register("TileSeparation", typeof(double), typeof(DiscreteProgressBar),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, null, CoerceTileSeparation));

    /// <summary>
    /// Identifies the <see cref="TileFill"/> dependency property. This field is read-only.
    /// </summary>
    public static readonly DependencyProperty TileFillProperty =
        DependencyProperty.Register("TileFill", typeof(Brush), typeof(DiscreteProgressBar),
            new FrameworkPropertyMetadata(Brushes.LightGreen, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Identifies the <see cref="TileViewport"/> dependency property. This field is read-only.
    /// </summary>
    public static readonly DependencyProperty TileViewportProperty =
        DependencyProperty.Register("TileViewport", typeof(Rect), typeof(DiscreteProgressBar),
            new FrameworkPropertyMetadata(new Rect(0, 0, 0, 0), FrameworkPropertyMetadataOptions.AffectsRender, null, CoerceTileViewport));

    /// <summary>
    /// Points the default style lookup at this type so the theme template for DiscreteProgressBar
    /// is used instead of the ProgressBar one.
    /// </summary>
    static DiscreteProgressBar()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DiscreteProgressBar), new FrameworkPropertyMetadata(typeof(DiscreteProgressBar)));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DiscreteProgressBar"/> class.
    /// </summary>
    public DiscreteProgressBar()
    {
    }

    /// <summary>
    /// Gets the width of the tile.
    /// </summary>
    /// <value>
    /// The width of the tile.
    /// </value>
    public double TileWidth
    {
        get => (double)this.GetValue(TileWidthProperty);
    }

    /// <summary>
    /// Gets or sets the height of the tile.
    /// </summary>
    /// <value>
    /// The height of the tile.
    /// </value>
    public double TileHeight
    {
        get => (double)this.GetValue(TileHeightProperty);
        set => this.SetValue(TileHeightProperty, value);
    }

    /// <summary>
    /// Gets or sets the tile spacing. Range between [0-1] where 1 is tiles contact next tiles.
    /// </summary>
    /// <value>
    /// The tile spacing.
    /// </value>
    public decimal TileSpacing
    {
        get => (decimal)this.GetValue(TileSpacingProperty);
        set => this.SetValue(TileSpacingProperty, value);
    }

    /// <summary>
    /// Gets the tile separation.
    /// </summary>
    /// <value>
    /// The tile separation.
    /// </value>
    public double TileSeparation
    {
        get => (double)this.GetValue(TileSeparationProperty);
    }

    /// <summary>
    /// Gets or sets the tile fill.
    /// </summary>
    /// <value>
    /// The tile fill.
    /// </value>
    public Brush TileFill
    {
        get => (Brush)this.GetValue(TileFillProperty);
        set => this.SetValue(TileFillProperty, value);
    }

    /// <summary>
    /// Gets the tile viewport.
    /// </summary>
    /// <value>
    /// The tile viewport.
    /// </value>
    public Rect TileViewport
    {
        get => (Rect)this.GetValue(TileViewportProperty);
    }

    /// <summary>
    /// The value passed in is ignored: tile width is always derived from ActualWidth, Maximum and
    /// TileSpacing. Example: width 200, Maximum 10, spacing 0.1 gives 20 * 0.9 - 2 = 16.
    /// </summary>
    private static object CoerceTileWidth(DependencyObject d, object value)
    {
        var progressBar = (DiscreteProgressBar)d;
        var horizontalBounds = CalculateTileHorizontalBounds(progressBar);

        // With zero bounds (no layout yet or Maximum at or below 1 after truncation to 0) this
        // yields -2, so templates see a negative width until layout runs.
        return (horizontalBounds * (1 - (double)progressBar.TileSpacing)) - MarginPixelsPerTile;
    }

    /// <summary>
    /// The value passed in is ignored; the viewport is one tile slot wide so a tiled brush repeats
    /// once per unit of Maximum. Example: width 200, Maximum 10 gives a 20 pixel wide viewport.
    /// </summary>
    private static object CoerceTileViewport(DependencyObject d, object value)
    {
        var progressBar = (DiscreteProgressBar)d;
        var horizontalBounds = CalculateTileHorizontalBounds(progressBar);

        return new Rect(0, 0, horizontalBounds, progressBar.TileHeight);
    }

    /// <summary>
    /// The value passed in is ignored. Example: width 200, Maximum 10, spacing 0.1 gives 20 * 0.1 +
    /// 1 = 3.
    /// </summary>
    private static object CoerceTileSeparation(DependencyObject d, object value)
    {
        var progressBar = (DiscreteProgressBar)d;
        var horizontalBounds = CalculateTileHorizontalBounds(progressBar);

        return (horizontalBounds * (double)progressBar.TileSpacing) + 1;
    }

    /// <summary>
    /// Width of one slot, one per whole unit of Maximum; Maximum is truncated, so 9.7 gives 9
    /// slots.
    /// </summary>
    private static double CalculateTileHorizontalBounds(DiscreteProgressBar progressBar)
    {
        var actualWidth = progressBar.ActualWidth;
        var max = (int)progressBar.Maximum;
        // Returns 0 before layout, for a non-positive Maximum, and for a NaN width, since !(NaN >
        // 0) is true.
        if (max <= 0 || !(actualWidth > 0))
        {
            return 0;
        }

        return actualWidth / max;
    }

    /// <summary>
    /// Called when the value of property changes and forces the coercion of dependent properties.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        // Compared by name, so a property from another owner with one of these names also triggers
        // recoercion.
        if (e.Property.Name == ActualWidthProperty.Name ||
            e.Property.Name == MaximumProperty.Name ||
            e.Property.Name == TileSpacingProperty.Name)
        {
            // The three read-only values have no setters and are only refreshed by coercion here,
            // so any new input they depend on must be added to the condition above.
            this.CoerceValue(TileWidthProperty);
            this.CoerceValue(TileSeparationProperty);
            this.CoerceValue(TileViewportProperty);
        }

        // Called after coercion so base handlers and listeners see the refreshed tile values.
        base.OnPropertyChanged(e);
    }
}
