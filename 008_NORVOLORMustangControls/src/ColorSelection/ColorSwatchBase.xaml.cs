/*
 * Draws a 101 by 101 saturation–brightness square for the current hue and lets the user pick a
 * point on it with a marker. A change to Hue repaints the WriteableBitmap behind
 * ColorSwatchBackground pixel by pixel, while changes to Saturation and Brightness only move the
 * marker. Mouse drags run the other way: SetPosition turns a point in border into Saturation and
 * Brightness, and those values re-enter through OnValueChanged. Each path ends in SetMarkerColor,
 * which picks a white or black stroke from its contrast against the chosen colour.
 * InitializeComponent must run before the first HueChanged, because border and marker come from
 * the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace NORVOLOR.Mustang.Controls.ColorSelection
{
    /// <summary>
    /// Interaction logic for ColorSwatchBase.xaml
    /// </summary>
    public partial class ColorSwatchBase : UserControl
    {
        /// <summary>
        /// Backing bitmap with one pixel per whole saturation step (columns 0–100) and brightness
        /// step (rows 100 down to 0). It is created once in the constructor and rewritten in place
        /// on each hue change.
        /// </summary>
        private WriteableBitmap colorSwatch;
        /// <summary>
        /// True from a mouse press until its release, so mouse moves drag the marker only while the
        /// button is held.
        /// </summary>
        private bool changing;

        public double Hue
        {
            get { return (double)GetValue(HueProperty); }
            set { SetValue(HueProperty, value); }
        }

        public double Saturation
        {
            get { return (double)GetValue(SaturationProperty); }
            set { SetValue(SaturationProperty, value); }
        }

        public double Brightness
        {
            get { return (double)GetValue(BrightnessProperty); }
            set { SetValue(BrightnessProperty, value); }
        }

        public System.Windows.Media.ImageBrush ColorSwatchBackground
        {
            get { return (System.Windows.Media.ImageBrush)GetValue(ColorSwatchBackgroundProperty); }
            private set { SetValue(ColorSwatchBackgroundProperty, value); }
        }

        /// <summary>
        /// Only Hue repaints the bitmap. Saturation and Brightness below share OnValueChanged,
        /// which just moves the marker.
        /// </summary>
        public static readonly DependencyProperty HueProperty =
                                        DependencyProperty.Register("Hue", typeof(double), typeof(ColorSwatchBase), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, OnHueChanged));

        public static readonly DependencyProperty BrightnessProperty =
                                 DependencyProperty.Register("Brightness", typeof(double), typeof(ColorSwatchBase), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, OnValueChanged));

        public static readonly DependencyProperty SaturationProperty =
                         DependencyProperty.Register("Saturation", typeof(double), typeof(ColorSwatchBase), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, OnValueChanged));

        /// <summary>
        /// Its setter is private, so callers only read the brush; the brush stays bound to the same
        /// bitmap for the control's lifetime.
        /// </summary>
        public static readonly DependencyProperty ColorSwatchBackgroundProperty =
                                        DependencyProperty.Register("ColorSwatchBackground", typeof(System.Windows.Media.ImageBrush), typeof(ColorSwatchBase));

        private static void OnHueChanged(object sender, DependencyPropertyChangedEventArgs ea)
        {
            var colorSwatch = sender as ColorSwatchBase;
            colorSwatch?.HueChanged();
        }

        private static void OnValueChanged(object sender, DependencyPropertyChangedEventArgs ea)
        {
            var slider = sender as ColorSwatchBase;
            slider?.ValueChanged();
        }

        private void ValueChanged()
        {
            //Slider is updated prior to Saturation B, so cannot calculate position.
            if (this.border.ActualHeight == 0 || this.border.ActualWidth == 0)
            {
                // Before layout the border has zero size, and SetPosition would divide by it. The
                // marker stays where it is until a later change.
                return;
            }
            // Saturation 0–100 runs left to right and Brightness 100–0 runs top to bottom. For
            // example, width 200, height 100, S 50 and B 25 give x 100 and y 75, and SetPosition
            // turns that back into 50 and 25.
            double x = (this.Saturation * this.border.ActualWidth) / 100;
            double y = (1 - (this.Brightness / 100)) * this.border.ActualHeight;

            SetPosition(x, y);
        }

        /// <summary>
        /// Repaints the whole swatch for the current hue, truncated to a whole degree. It uses the
        /// same sector formula as ColorUtilities.HSB2RGB, with S and B stepping by one unit per
        /// pixel.
        /// </summary>
        private unsafe void HueChanged()
        {
            int hue = (int)this.Hue;
            int index = 0;

            // Lock is paired with Unlock in the finally block, so the back buffer is released even
            // if writing throws. AddDirtyRect, called before unlocking, tells WPF to redraw the
            // full 101 by 101 area.
            this.colorSwatch.Lock();

            try
            {
                // Get a pointer to the back buffer.
                byte* pBackBuffer = (byte*)this.colorSwatch.BackBuffer;

                //Loop from Top to Bottom.
                for (int brightness = 100; brightness >= 0; brightness--)
                {
                    //Loop From Left to Right.
                    for (int saturation = 0; saturation <= 100; saturation++)
                    {
                        // hi is the colour-wheel sector (0–5) and f is the fraction within it; hue
                        // 90 gives hi 1 and f 0.5. A negative hue gives a negative hi, which falls
                        // to the default branch and paints black.
                        int hi = hue / 60 % 6;
                        double f = ((double)hue / 60) - ((int)hue / 60);

                        double v = (double)(brightness) / 100;
                        double p = v * (1.0 - ((double)(saturation) / 100));
                        double q = v * (1.0 - (f * ((double)(saturation) / 100)));
                        double t = v * (1.0 - ((1 - f) * ((double)(saturation) / 100)));

                        byte bV = 0, bP = 0, bQ = 0, bT = 0;

                        bV = (byte)(255 * v);
                        bT = (byte)(t * 255);
                        bP = (byte)(255 * p);
                        bQ = (byte)(q * 255);

                        // Bytes are written in Bgr32 order (blue, green, red, then an unused
                        // byte). So case 0 stores red = v, green = t and blue = p.
                        switch (hi)
                        {
                            case 0:
                                pBackBuffer[index++] = bP;
                                pBackBuffer[index++] = bT;
                                pBackBuffer[index++] = bV;
                                pBackBuffer[index++] = 255;
                                break;

                            case 1:
                                pBackBuffer[index++] = bP;
                                pBackBuffer[index++] = bV;
                                pBackBuffer[index++] = bQ;
                                pBackBuffer[index++] = 255;
                                break;

                            case 2:
                                pBackBuffer[index++] = bT;
                                pBackBuffer[index++] = bV;
                                pBackBuffer[index++] = bP;
                                pBackBuffer[index++] = 255;
                                break;

                            case 3:
                                pBackBuffer[index++] = bV;
                                pBackBuffer[index++] = bQ;
                                pBackBuffer[index++] = bP;
                                pBackBuffer[index++] = 255;
                                break;

                            case 4:
                                pBackBuffer[index++] = bV;
                                pBackBuffer[index++] = bP;
                                pBackBuffer[index++] = bT;
                                pBackBuffer[index++] = 255;
                                break;

                            case 5:
                                pBackBuffer[index++] = bQ;
                                pBackBuffer[index++] = bP;
                                pBackBuffer[index++] = bV;
                                pBackBuffer[index++] = 255;
                                break;

                            default:
                                pBackBuffer[index++] = 0;
                                pBackBuffer[index++] = 0;
                                pBackBuffer[index++] = 0;
                                pBackBuffer[index++] = 255;
                                break;
                        }
                    }

                    // A row can be padded beyond 101 × 4 bytes, so each row starts one stride
                    // further on and index restarts at zero.
                    pBackBuffer += this.colorSwatch.BackBufferStride;
                    index = 0;
                }

                this.colorSwatch.AddDirtyRect(new System.Windows.Int32Rect(0, 0, 101, 101));
            }
            finally
            {
                this.colorSwatch.Unlock();
            }

            //Color must be updated.
            this.SetMarkerColor();
        }

        public ColorSwatchBase()
        {
            InitializeComponent();

            // 101 pixels each way gives both 0 and 100 their own column and row. Bgr32 matches the
            // byte order that HueChanged writes.
            this.colorSwatch = new WriteableBitmap(101, 101, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
            this.ColorSwatchBackground = new System.Windows.Media.ImageBrush(this.colorSwatch);

            // Paints hue 0 at startup and sets the first marker colour.
            HueChanged();
        }

        #region Mouse Interaction

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.changing = true;

            SetPosition(e.GetPosition(this.border).X, e.GetPosition(this.border).Y);

            // Capturing keeps mouse moves and the release coming to the border while the pointer
            // is outside it.
            this.border.CaptureMouse();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (this.changing)
            {
                SetPosition(e.GetPosition(this.border).X, e.GetPosition(this.border).Y);
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.changing = false;

            this.border.ReleaseMouseCapture();
        }

        #endregion

        private void SetPosition(double x, double y)
        {
            //Clamp between 0 and Width/Height
            if (x < 0)
            {
                x = 0;
            }

            if (x > this.border.ActualWidth)
            {
                x = this.border.ActualWidth;
            }

            if (y < 0)
            {
                y = 0;
            }

            if (y > this.border.ActualHeight)
            {
                y = this.border.ActualHeight;
            }

            // These assignments re-enter through OnValueChanged and ValueChanged, which call this
            // method again with a position rebuilt from the values as they stand. The margin and
            // colour set by this outer call run last.
            this.Saturation = 100 * x / this.border.ActualWidth;
            this.Brightness = 100 * (1 - y / this.border.ActualHeight);

            // Offsets the marker by the clamped point, so the same x and y that produced
            // Saturation and Brightness also place it.
            this.marker.Margin = new Thickness(x, y, 0, 0);

            SetMarkerColor();
        }

        private void SetMarkerColor()
        {
            //Set Stroke of ellipse depending on contrast ratio
            var rgb = ColorUtilities.HSB2RGB(new ColorUtilities.HSB(this.Hue, this.Saturation, this.Brightness));

            // Takes whichever of white and black contrasts more with the picked colour, and black
            // wins a tie. For pure red, luminance is 0.2126: against white the ratio is 1.5/0.7126
            // ≈ 2.10, against black 0.7126/0.5 ≈ 1.43, so the stroke is white.
            var white = ContrastRatio(rgb.R, rgb.G, rgb.B, 255, 255, 255);
            var black = ContrastRatio(rgb.R, rgb.G, rgb.B, 0, 0, 0);

            if (white > black)
            {
                this.marker.Stroke = System.Windows.Media.Brushes.White;
            }
            else
            {
                this.marker.Stroke = System.Windows.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// Undoes a 2.2 gamma on each channel and weights red, green and blue by 0.2126, 0.7152 and
        /// 0.0722. It then divides the lighter luminance plus 0.5 by the darker plus 0.5, so the
        /// result is at least 1; white against black gives 1.5/0.5 = 3.
        /// </summary>
        private static double ContrastRatio(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2)
        {
            // convert colors to r, g, b and remove gamma
            double rr1 = System.Math.Pow((double)r1 / (double)255.0, 2.2);
            double rg1 = System.Math.Pow((double)g1 / (double)255.0, 2.2);
            double rb1 = System.Math.Pow((double)b1 / (double)255.0, 2.2);

            double rr2 = System.Math.Pow((double)r2 / (double)255.0, 2.2);
            double rg2 = System.Math.Pow((double)g2 / (double)255.0, 2.2);
            double rb2 = System.Math.Pow((double)b2 / (double)255.0, 2.2);

            // calculate luminance for each color
            double lum1 = 0.2126 * rr1 + 0.7152 * rg1 + 0.0722 * rb1;
            double lum2 = 0.2126 * rr2 + 0.7152 * rg2 + 0.0722 * rb2;

            // make sure l1 is lightest
            double l1, l2;
            if (lum1 > lum2)
            {
                l1 = lum1;
                l2 = lum2;
            }
            else
            {
                l1 = lum2;
                l2 = lum1;
            }

            // return contrast ratio
            return (l1 + 0.5) / (l2 + 0.5);
        }
    }
}
