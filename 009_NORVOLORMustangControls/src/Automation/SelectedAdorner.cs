/*
 * Marks a selected element with a translucent dark-blue fill and light-blue diagonal hatching. It
 * never takes hit tests, so mouse input passes through to the element beneath.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;



namespace NORVOLOR.Mustang.Controls.Automation
{
    public class SelectedAdorner : Adorner
    {
        public SelectedAdorner(UIElement adornedElement)
        : base(adornedElement)
        {
            IsHitTestVisible = false;
            IsClipEnabled = true;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect rect = new Rect(AdornedElement.DesiredSize);

            SolidColorBrush mainBrush = new SolidColorBrush(Colors.DarkBlue);
            mainBrush.Opacity = 0.2;
            mainBrush.Freeze();
            drawingContext.DrawRectangle(mainBrush, null, rect);

            SolidColorBrush hatchBrush = new SolidColorBrush(Colors.LightBlue);
            hatchBrush.Opacity = 0.8;
            hatchBrush.Freeze();
            Pen hatchPen = new Pen(hatchBrush, 1);
            hatchPen.Freeze();

            // The spacing is one fifth of the width. A zero-width element gives zero spacing, and
            // the loop guard then skips the hatching; without that guard the loop would never end.
            double hatchSpacing = rect.Width / 5; //arbitary
            double hatchPosition = hatchSpacing;

            // Each line runs from the top edge to the left edge at offset hatchPosition, and
            // slides onto the right or bottom edge once the offset exceeds the width or height.
            // For a 100 by 50 rectangle, an offset of 80 joins (80,0) to (30,50).
            while (hatchSpacing > 0 && hatchPosition < rect.Width + rect.Height)
            {
                double xpos, ypos;

                xpos = rect.Left + hatchPosition;
                ypos = rect.Top;
                if (xpos > rect.Left + rect.Width)
                {
                    ypos += xpos - (rect.Left + rect.Width);
                    xpos = rect.Left + rect.Width;
                }

                double x2pos, y2pos;
                x2pos = rect.Left;
                y2pos = rect.Top + hatchPosition;
                if (y2pos > rect.Top + rect.Height)
                {
                    x2pos += y2pos - (rect.Top + rect.Height);
                    y2pos = rect.Top + rect.Height;
                }

                drawingContext.DrawLine(hatchPen, new Point(xpos, ypos), new Point(x2pos, y2pos));

                hatchPosition += hatchSpacing;
            }
        }
    }
}
