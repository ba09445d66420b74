/*
 * Holds one piece of text with its colour, font size and font weight, all set only through the
 * constructors. Two constructors take the colour as a packed ARGB integer and two take a ready
 * Color. The shorter overloads fill in a font size of 12.0 and normal weight.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls
{
	[ImmutableObject(true)]
	public class KeyDetails
	{
		private const double DefaultFontSize = 12.0;
		private static readonly FontWeight DefaultFontWeight = FontWeights.Normal;

		public KeyDetails(string itemText, int itemColorArgb)
			: this(itemText, itemColorArgb, DefaultFontSize, DefaultFontWeight)
		{
		}

		public KeyDetails(string itemText, int itemColorArgb, double fontSize, FontWeight fontWeight)
		{
			ItemText = itemText;
			// The integer is turned into a Color by MediaColorExtensions.FromArgb, so the channel
			// order is whatever that helper reads.
			ItemColor = MediaColorExtensions.FromArgb(itemColorArgb);
			FontSize = fontSize;
			FontWeight = fontWeight;
		}

		public KeyDetails(string itemText, Color color)
			: this( itemText, color, DefaultFontSize, DefaultFontWeight )
		{
		}

		public KeyDetails(string itemText, Color color, double fontSize, FontWeight fontWeight)
		{
			ItemText = itemText;
			ItemColor = color;
			FontSize = fontSize;
			FontWeight = fontWeight;
		}

		public string ItemText { get; private set; }
		public Color ItemColor { get; private set; }
		public double FontSize { get; private set; }
		public FontWeight FontWeight { get; private set; }
	}
}
