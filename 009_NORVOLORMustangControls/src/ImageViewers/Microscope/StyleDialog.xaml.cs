/*
 * Lets the user edit an AggregateStyle passed in by the caller, using four dependency properties
 * for line width, font size, line colour and font colour. The constructor seeds width and size
 * from the style, and the colour pickers are set from it only after the content has rendered. Each
 * property-changed callback writes its new value straight back into that same style object once
 * initialising is over. OK also saves the chosen values as the viewer's default settings before
 * closing.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope
{
  /// <summary>
  /// Class which wraps a dialog containing detailed controls for selecting a default annotation style.
  /// </summary>
  public partial class StyleDialog : Window
  {
    public static readonly DependencyProperty AnnotationLineWidthProperty =
      DependencyProperty.Register("AnnotationLineWidth", typeof(double), typeof(StyleDialog),
                                  new PropertyMetadata(OnLineWidthChanged));

    public static readonly DependencyProperty AnnotationFontSizeProperty =
      DependencyProperty.Register("AnnotationFontSize", typeof(double), typeof(StyleDialog),
                                  new PropertyMetadata(OnFontSizeChanged));

    public static readonly DependencyProperty AnnotationLineColorProperty =
      DependencyProperty.Register("AnnotationLineColor", typeof(ColorListItem), typeof(StyleDialog),
                                  new PropertyMetadata(OnLineColorChanged));

    public static readonly DependencyProperty AnnotationFontColorProperty =
      DependencyProperty.Register("AnnotationFontColor", typeof(ColorListItem), typeof(StyleDialog),
                                  new PropertyMetadata(OnFontColorChanged));

    /// <summary>
    /// Shared with the caller, so edits made here show up on the caller's style object as they
    /// happen.
    /// </summary>
    private AggregateStyle style;

    public double AnnotationLineWidth
    {
      get => (double)GetValue(AnnotationLineWidthProperty);
      set => SetValue(AnnotationLineWidthProperty, value);
    }

    public double AnnotationFontSize
    {
      get => (double)GetValue(AnnotationFontSizeProperty);
      set => SetValue(AnnotationFontSizeProperty, value);
    }

    public ColorListItem AnnotationLineColor
    {
      get => (ColorListItem)GetValue(AnnotationLineColorProperty);
      set => SetValue(AnnotationLineColorProperty, value);
    }

    public ColorListItem AnnotationFontColor
    {
      get => (ColorListItem)GetValue(AnnotationFontColorProperty);
      set => SetValue(AnnotationFontColorProperty, value);
    }

    /// <summary>
    /// Seeding the properties in the constructor fires the changed callbacks, and this flag stops
    /// those calls from writing back into the style.
    /// </summary>
    private bool initialising = true;

    public StyleDialog(AggregateStyle style)
    {
      InitializeComponent();

      this.style = style;

      AnnotationLineWidth = style.LineWidth;
      AnnotationFontSize = style.FontSize;

      // Cleared only after seeding, so from here on every edit reaches the style.
      this.initialising = false;

      // Picker selections are set on ContentRendered rather than in the constructor, as the
      // comment inside the handler explains.
      ContentRendered += this.StyleDialog_ContentRendered;
    }

    private void StyleDialog_ContentRendered(object sender, EventArgs e)
    {
      // Required in order to correctly bind to the selected LineColor list item.
      // There is probably a better way.
      LineColor.ColorSelection = new ColorListItem(new SolidColorBrush(this.style.LineColor));
      FontColor.ColorSelection = new ColorListItem(new SolidColorBrush(this.style.FontColor));
    }

    void OnOK(object sender, RoutedEventArgs e)
    {
      // Reads the width and size from the dependency properties but reads the colours from the
      // pickers' current selections, then persists all four values with Save.
      MicroscopeImageViewerSettings.Default.LineWidth = AnnotationLineWidth;
      MicroscopeImageViewerSettings.Default.FontSize = AnnotationFontSize;
      MicroscopeImageViewerSettings.Default.FontColor = (FontColor.ColorSelection.Brush as SolidColorBrush).Color;
      MicroscopeImageViewerSettings.Default.LineColor = (LineColor.ColorSelection.Brush as SolidColorBrush).Color;
      MicroscopeImageViewerSettings.Default.Save();

      DialogResult = true;
      Close();
    }

    private static void OnLineWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      if (sender is StyleDialog dialog)
      {
        if (dialog.initialising)
        {
          return;
        }

        // Copies from the property rather than from args.NewValue; both hold the same value once
        // the change has been applied.
        dialog.style.LineWidth = dialog.AnnotationLineWidth;
      }
    }

    private static void OnFontSizeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      if (sender is StyleDialog dialog)
      {
        if (dialog.initialising)
        {
          return;
        }

        dialog.style.FontSize = dialog.AnnotationFontSize;
      }
    }

    private static void OnLineColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      if (sender is StyleDialog dialog)
      {
        if (dialog.initialising)
        {
          return;
        }

        // Only a SolidColorBrush has a single Color to store, so a selection with any other brush
        // type leaves the style's line colour unchanged.
        if (dialog.AnnotationLineColor.Brush is SolidColorBrush brush)
        {
          dialog.style.LineColor = brush.Color;
        }
      }
    }

    private static void OnFontColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      if (sender is StyleDialog dialog)
      {
        if (dialog.initialising)
        {
          return;
        }

        // Works the same way as the line colour callback: a brush that is not solid leaves
        // FontColor as it was.
        if (dialog.AnnotationFontColor.Brush is SolidColorBrush brush)
        {
          dialog.style.FontColor = brush.Color;
        }
      }
    }
  }
}
