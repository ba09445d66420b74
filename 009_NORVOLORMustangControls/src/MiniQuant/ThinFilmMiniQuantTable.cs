/*
 * Templated control showing thin-film mini-quant layers beside a spectrum, with a result column
 * header that defaults to "Atomic %". SpectrumBrush is read-only and set only through coercion.
 * Whenever Spectrum changes, the change callback coerces it, and it takes the spectrum's brush, or
 * transparent when there is no spectrum. Items accepts any sequence of layers but is read back as
 * a Collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.MiniQuant;

public class ThinFilmMiniQuantTable : Control
{
    public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(IEnumerable<ThinFilmMiniQuantLayer>), typeof(ThinFilmMiniQuantTable));

    public static readonly DependencyProperty SpectrumProperty = DependencyProperty.Register("Spectrum", typeof(MiniQuantSpectrum), typeof(ThinFilmMiniQuantTable), (PropertyMetadata)new FrameworkPropertyMetadata(OnSpectrumChanged));

    /// <summary>
    /// The key is private, so outside code can read SpectrumBrush but not set it; its value comes
    /// only from the coerce callback.
    /// </summary>
    private static readonly DependencyPropertyKey SpectrumBrushPropertyKey = DependencyProperty.RegisterReadOnly("SpectrumBrush", typeof(Brush), typeof(ThinFilmMiniQuantTable), (PropertyMetadata)new FrameworkPropertyMetadata((object)Brushes.Transparent, (PropertyChangedCallback)null, CoerceSpectrumBrushValue));

    public static readonly DependencyProperty SpectrumBrushProperty = SpectrumBrushPropertyKey.DependencyProperty;

    public static readonly DependencyProperty ResultHeaderTextProperty = DependencyProperty.Register("ResultHeaderText", typeof(string), typeof(ThinFilmMiniQuantTable), (PropertyMetadata)new FrameworkPropertyMetadata((object)"Atomic %"));

    public Collection<ThinFilmMiniQuantLayer> Items
    {
        get
        {
            object value = GetValue(ItemsProperty);
            // A stored Collection, or null, is returned as is, so edits reach the stored object.
            if (value == null || value is Collection<ThinFilmMiniQuantLayer>)
            {
                return (Collection<ThinFilmMiniQuantLayer>)value;
            }

            // Any other list is wrapped in a new Collection that writes through to it. Any other
            // sequence is copied into a new list, so edits to the result do not reach the stored
            // value.
            return new Collection<ThinFilmMiniQuantLayer>(value as IList<ThinFilmMiniQuantLayer> ?? new List<ThinFilmMiniQuantLayer>((IEnumerable<ThinFilmMiniQuantLayer>)value));
        }
        set
        {
            SetValue(ItemsProperty, value);
        }
    }

    public MiniQuantSpectrum Spectrum
    {
        get
        {
            return (MiniQuantSpectrum)GetValue(SpectrumProperty);
        }
        set
        {
            SetValue(SpectrumProperty, value);
        }
    }

    private static void OnSpectrumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ThinFilmMiniQuantTable)(object)d).CoerceValue(SpectrumBrushProperty);
    }

    public Brush SpectrumBrush => (Brush)GetValue(SpectrumBrushProperty);

    private static object CoerceSpectrumBrushValue(DependencyObject d, object value)
    {
        ThinFilmMiniQuantTable thinFilmMiniQuantTable = d as ThinFilmMiniQuantTable;
        if (thinFilmMiniQuantTable == null || thinFilmMiniQuantTable.Spectrum == null)
        {
            // With no spectrum the base value stands, which stays the transparent default because
            // the property is never set directly.
            return value;
        }

        return thinFilmMiniQuantTable.Spectrum.Brush;
    }

    public string ResultHeaderText
    {
        get
        {
            return (string)GetValue(ResultHeaderTextProperty);
        }
        set
        {
            SetValue(ResultHeaderTextProperty, value);
        }
    }

    static ThinFilmMiniQuantTable()
    {
        // Makes the theme style keyed to this type the control's default template.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ThinFilmMiniQuantTable), (PropertyMetadata)new FrameworkPropertyMetadata((object)typeof(ThinFilmMiniQuantTable)));
    }
}
