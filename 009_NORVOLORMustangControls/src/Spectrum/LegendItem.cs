/*
 * A legend entry kept as a DependencyObject so that its one bindable property, a SpectrumVisual
 * reference, can take part in data binding.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public class LegendItem : DependencyObject
    {
        public static readonly DependencyProperty SpectrumProperty =
            DependencyProperty.Register("Spectrum", typeof(SpectrumVisual), typeof(LegendItem), new PropertyMetadata(null));

        public SpectrumVisual Spectrum
        {
            get { return (SpectrumVisual)GetValue(SpectrumProperty); }
            set { SetValue(SpectrumProperty, value); }
        }
    }
}
