/*
 * Shows one color with a text label and picks a white or black text brush for whichever contrasts
 * more with that color. The choice is made each time Color changes, through the static property
 * callback, which forwards to an instance method that compares the color against white and against
 * black.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ColorKey
{
	/// <summary>
	/// Interaction logic for ColorKeyItem.xaml
	/// </summary>
	public partial class ColorKeyItem : UserControl
   {
      public static readonly DependencyProperty ColorProperty =
         DependencyProperty.Register("Color", typeof(Color), typeof(ColorKeyItem),
         new UIPropertyMetadata(OnColorChanged));

      /// <summary>
      /// Text and TextBrush have no change callbacks, and TextBrush is reassigned whenever Color
      /// changes.
      /// </summary>
      public static readonly DependencyProperty TextProperty =
         DependencyProperty.Register("Text", typeof(string), typeof(ColorKeyItem));
      
      public static readonly DependencyProperty TextBrushProperty =
         DependencyProperty.Register("TextBrush", typeof(Brush), typeof(ColorKeyItem));

      public Color Color
      {
         get { return (Color)GetValue(ColorProperty); }
         set { SetValue(ColorProperty, value); }
      }

      public string Text
      {
         get { return (string)GetValue(TextProperty); }
         set { SetValue(TextProperty, value); }
      }

      public Brush TextBrush
      {
         get { return (Brush)GetValue(TextBrushProperty); }
         set { SetValue(TextBrushProperty, value); }
      }

      private static void OnColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs ea)
      {
         var key = obj as ColorKeyItem;
         if (key != null)
         {
            key.OnColorChanged();
         }
      }

      /// <summary>
      /// Example: pure red scores about 2.10 against white and 1.43 against black, so white text is
      /// used. On a tie the text is black.
      /// </summary>
      private void OnColorChanged()
      {
         double contrastToWhite = ContrastRatio(Color.R, Color.G, Color.B, 255, 255, 255);
         double contrastToBlack = ContrastRatio(Color.R, Color.G, Color.B, 0, 0, 0);

         if (contrastToWhite > contrastToBlack)
         {
            TextBrush = Brushes.White;
         }
         else
         {
            TextBrush = Brushes.Black;
         }
      }

      /// <summary>
      /// Returns a ratio of at least 1 that does not depend on argument order, because the larger
      /// luminance is always divided by the smaller one.
      /// </summary>
      private static double ContrastRatio(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2)
      {
         // Apply contrast algorithm
         double lum1R = Math.Pow((double)r1 / 255.0, 2.2);
         double lum1G = Math.Pow((double)g1 / 255.0, 2.2);
         double lum1B = Math.Pow((double)b1 / 255.0, 2.2);
         double lum2R = Math.Pow((double)r2 / 255.0, 2.2);
         double lum2G = Math.Pow((double)g2 / 255.0, 2.2);
         double lum2B = Math.Pow((double)b2 / 255.0, 2.2);
         // Weights the linearized channels with the Rec. 709 luminance coefficients, so white
         // gives 1 and black gives 0.
         double l1 = 0.2126 * lum1R + 0.7152 * lum1G + 0.0722 * lum1B;
         double l2 = 0.2126 * lum2R + 0.7152 * lum2G + 0.0722 * lum2B;
         double ratio = (l1 > l2 ? l1 : l2);
         double ratio2 = (l1 > l2 ? l2 : l1);

         // The 0.5 added to both luminances keeps the divisor above zero for black and limits the
         // ratio to at most 3, which is white against black.
         return (ratio + 0.5) / (ratio2 + 0.5);
      }

      #region Constructors

      public ColorKeyItem()
      {
         InitializeComponent();
      }

      #endregion
   }
}
