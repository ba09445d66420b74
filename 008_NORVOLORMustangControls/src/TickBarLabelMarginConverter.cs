/*
 * Computes the margin for a tick label so it sits at its value along a SliderWithTickLabels, using
 * the template's "BottomTick" TickBar for track size and reserved space. values[0] is the slider.
 * values[1] and values[2] are the horizontal and vertical inputs: the one along the orientation is
 * turned into an offset, and the other is passed through. values[3] and values[4] supply the right
 * and bottom margins when those sides are not used for the offset.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace NORVOLOR.Mustang.Controls
{
    public class TickBarLabelMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            SliderWithTickLabels slider = values[0] as SliderWithTickLabels;
            TickBar bottomTick = slider.Template.FindName("BottomTick", slider) as TickBar;

            // Half the reserved space is taken as the thumb radius, the inset at each end of the
            // track.
            double handlerRadius = bottomTick.ReservedSpace / 2;

            double wValue = 0;
            double leftOrRight = 0;
            double topOrBottom = 0;
            switch (slider.Orientation)
            {
                case Orientation.Horizontal:
                    // Pixels per value unit. With width 210, reserved 10 and range 0..10, wValue
                    // is 20; value 2 gives -(105 - 5 - 40) * 2 = -120, and value 8 gives +120.
                    wValue = (bottomTick.ActualWidth - bottomTick.ReservedSpace) / (bottomTick.Maximum - bottomTick.Minimum);
                    leftOrRight = -((bottomTick.ActualWidth / 2) - handlerRadius - wValue * (System.Convert.ToDouble(values[1], culture) - bottomTick.Minimum)) * 2;
                    topOrBottom = System.Convert.ToDouble(values[2], culture);
                    break;
                case Orientation.Vertical:
                    wValue = (bottomTick.ActualHeight - bottomTick.ReservedSpace) / (bottomTick.Maximum - bottomTick.Minimum);
                    leftOrRight = System.Convert.ToDouble(values[1], culture);
                    topOrBottom = ((bottomTick.ActualHeight / 2) - handlerRadius - wValue * (System.Convert.ToDouble(values[2], culture) - bottomTick.Minimum)) * 2;
                    break;
            }

            // A reversed slider mirrors the position, so both offsets flip sign.
            if (slider.IsDirectionReversed)
            {
                leftOrRight *= -1;
                topOrBottom *= -1;
            }

            // A negative offset goes into Left or Top. A positive one becomes a negative Right or
            // Bottom, with Left or Top set to 0. The unused Right or Bottom takes values[3] or
            // values[4].
            Thickness margin =
                new Thickness()
                {
                    Left = leftOrRight <= 0 ? leftOrRight : 0,
                    Top = topOrBottom <= 0 ? topOrBottom : 0,
                    Right = leftOrRight > 0 ? -leftOrRight : System.Convert.ToDouble(values[3], culture),
                    Bottom = topOrBottom > 0 ? -topOrBottom : System.Convert.ToDouble(values[4], culture)
                };

            return margin;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Slot 0, the slider, cannot be recovered, so it is null; the other slots take the
            // thickness sides in the Convert input order.
            object[] result = new object[5];
            result[0] = null;
            result[1] = ((Thickness)value).Left;
            result[2] = ((Thickness)value).Top;
            result[3] = ((Thickness)value).Right;
            result[4] = ((Thickness)value).Bottom;
            return result;
        }
    }
}
