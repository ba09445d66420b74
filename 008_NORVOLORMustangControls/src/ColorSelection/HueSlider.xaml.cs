/*
 * A vertical hue picker: a one-pixel-wide, 360-row strip with one row per degree, exposed as
 * HueBackground, with a slider element placed over it. Dragging maps the pointer's height to a hue
 * from 0 at the top to 360 at the bottom. Setting Hue, Saturation or Brightness goes through
 * OnHueChanged, which recomputes Red, Green and Blue, moves the slider, rebuilds the strip and
 * raises the bubbling HueChanged event. The strip is drawn at the current saturation and
 * brightness, so it dims or greys along with them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NORVOLOR.Mustang.Controls.ColorSelection
{
    /// <summary>
    /// Interaction logic for HueSlider.xaml
    /// </summary>
    public partial class HueSlider : UserControl
    {
        public static readonly DependencyProperty HueBackgroundProperty =
                                        DependencyProperty.Register("HueBackground", typeof(ImageBrush), typeof(HueSlider));

        /// <summary>
        /// Saturation and Brightness default to 100, so the strip starts at full colour. All three
        /// properties share the OnHueChanged callback.
        /// </summary>
        public static readonly DependencyProperty HueProperty =
                          DependencyProperty.Register("Hue", typeof(double), typeof(HueSlider), new FrameworkPropertyMetadata(0.0, OnHueChanged));
        public static readonly DependencyProperty SaturationProperty =
                  DependencyProperty.Register("Saturation", typeof(double), typeof(HueSlider), new FrameworkPropertyMetadata(100.0, OnHueChanged));
        public static readonly DependencyProperty BrightnessProperty =
                  DependencyProperty.Register("Brightness", typeof(double), typeof(HueSlider), new FrameworkPropertyMetadata(100.0, OnHueChanged));
        /// <summary>
        /// Red, Green and Blue are outputs filled from the current HSB in OnHueChanged. This class
        /// never reads them back.
        /// </summary>
        public static readonly DependencyProperty RedProperty =
                  DependencyProperty.Register("Red", typeof(byte), typeof(HueSlider), new PropertyMetadata());

        public static readonly DependencyProperty GreenProperty
            = DependencyProperty.Register("Green", typeof(byte), typeof(HueSlider), new PropertyMetadata());

        public static readonly DependencyProperty BlueProperty =
                  DependencyProperty.Register("Blue", typeof(byte), typeof(HueSlider), new PropertyMetadata());

        /// <summary>
        /// The event bubbles, so a container can handle changes from any slider inside it with one
        /// handler.
        /// </summary>
        public static readonly RoutedEvent HueChangedEvent =
           EventManager.RegisterRoutedEvent("HueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HueSlider));

        public event RoutedEventHandler HueChanged
        {
            add
            {
                AddHandler(HueChangedEvent, value);
            }
            remove
            {
                RemoveHandler(HueChangedEvent, value);
            }
        }

        public ImageBrush HueBackground
        {
            get { return (ImageBrush)GetValue(HueBackgroundProperty); }
            private set { SetValue(HueBackgroundProperty, value); }
        }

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

        public byte Red
        {
            get { return (byte)GetValue(RedProperty); }
            set { SetValue(RedProperty, value); }
        }

        public byte Green
        {
            get { return (byte)GetValue(GreenProperty); }
            set { SetValue(GreenProperty, value); }
        }

        public byte Blue
        {
            get { return (byte)GetValue(BlueProperty); }
            set { SetValue(BlueProperty, value); }
        }

        public HueSlider()
        {
            InitializeComponent();
            // Builds the first strip from the defaults (hue 0, saturation and brightness 100),
            // because change callbacks do not run for default values.
            this.HueBackground = GetHueBackground(new ColorUtilities.HSB((int)this.Hue, (int)this.Saturation, (int)this.Brightness));
        }

        /// <summary>
        /// True between press and release, so mouse moves set the hue only while dragging.
        /// </summary>
        private bool changing = false;

        private static ImageBrush GetHueBackground(ColorUtilities.HSB hsb)
        {
            //Loop for 0 - 359, write RGB to bitmap, draw, return brush
            byte[] pixels = new byte[4 * 360];

            // Row i holds hue i degrees in Bgr32 byte order. Saturation and brightness stay fixed
            // down the strip.
            for (int i = 0; i < 360; i++)
            {
                var rgb = ColorUtilities.HSB2RGB(new ColorUtilities.HSB(i, hsb.S, hsb.B));

                //Blue
                pixels[(4 * i)] = rgb.B;
                //Green
                pixels[(4 * i) + 1] = rgb.G;
                //Red
                pixels[(4 * i) + 2] = rgb.R;
                pixels[(4 * i) + 3] = 255;
            }

            // One pixel wide and 360 rows tall, with a stride of 4 bytes per row.
            var source = BitmapSource.Create(1, 360, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null, pixels, 4);

            return new ImageBrush(source);
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.changing = true;

            // SetPosition moves the slider to the pointer at once. When the hue then changes, its
            // callback snaps the slider to the position of the whole-degree hue.
            SetPosition(e.GetPosition(this.border).Y);
            SetHue(e.GetPosition(this.border).Y);
            this.border.CaptureMouse();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (this.changing)
            {
                SetPosition(e.GetPosition(this.border).Y);
                SetHue(e.GetPosition(this.border).Y);
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.changing = false;
            this.border.ReleaseMouseCapture();
        }

        private void SetPosition(double position)
        {
            // Before layout there is no height to place the slider in, so the call is skipped.
            if (this.border.ActualHeight == 0)
            {
                return;
            }

            position = ClampPosition(position);

            //-4 to put mouse cursor at top / middle of region.
            this.slider.Margin = new Thickness(-2, position - 4, -2, 0);
        }

        private void SetHue(double position)
        {
            position = ClampPosition(position);
            // The top maps to 0 and the bottom to 360, rounded up; height 180 and y 45.2 give
            // ceil(90.4) = 91. HSB2RGB treats hue 360 the same as hue 0.
            this.Hue = (int)System.Math.Ceiling(360 * (position) / this.border.ActualHeight);
        }

        private static void OnHueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var hueSlider = sender as HueSlider;
            hueSlider?.OnHueChanged();
        }

        /// <summary>
        /// Runs when any of Hue, Saturation or Brightness changes, and truncates all three to whole
        /// numbers. It publishes the RGB values, places the slider at the inverse of SetHue's
        /// mapping and rebuilds the whole strip. HueChanged is raised last, so handlers see the
        /// updated Red, Green and Blue.
        /// </summary>
        internal void OnHueChanged()
        {
            var hsb = new ColorUtilities.HSB((int)this.Hue, (int)this.Saturation, (int)this.Brightness);

            var rgb = ColorUtilities.HSB2RGB(hsb);
            this.Red = rgb.R;
            this.Blue = rgb.B;
            this.Green = rgb.G;

            // For example, hue 91 with height 180 gives 45.5.
            double position = this.Hue * this.border.ActualHeight / 360;
            SetPosition(position);

            this.HueBackground = GetHueBackground(hsb);

            // Raise RoutedEvent
            RaiseEvent(new RoutedEventArgs(HueChangedEvent, this));
        }

        /// <summary>
        /// Limits the position to the range 0 through the border's ActualHeight.
        /// </summary>
        private double ClampPosition(double position)
        {
            if (position < 0)
            {
                return 0;
            }
            if (position > this.border.ActualHeight)
            {
                return this.border.ActualHeight;
            }
            return position;
        }
    }
}
