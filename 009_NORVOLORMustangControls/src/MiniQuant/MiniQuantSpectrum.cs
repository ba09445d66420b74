/*
 * Describes one spectrum shown beside the quant results, as a name and a brush. It is a Freezable
 * so it can hold dependency properties and be cloned or frozen by WPF.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.MiniQuant
{
	public class MiniQuantSpectrum : Freezable
	{
		public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(MiniQuantSpectrum), new PropertyMetadata(null));
		public string Name
		{
			get { return (string)this.GetValue(NameProperty); }
			set { this.SetValue(NameProperty, value); }
		}

		public static readonly DependencyProperty BrushProperty = DependencyProperty.Register("Brush", typeof(Brush), typeof(MiniQuantSpectrum), new PropertyMetadata(null));
		public Brush Brush
		{
			get { return (Brush)this.GetValue(BrushProperty); }
			set { this.SetValue(BrushProperty, value); }
		}

		/// <summary>
		/// Freezable requires this factory; WPF calls it when it clones the object.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new MiniQuantSpectrum();
		}
	}
}
