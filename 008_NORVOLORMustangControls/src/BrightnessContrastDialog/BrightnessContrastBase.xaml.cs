/*
 * Turns pointer clicks and drags over the control into a Brightness and Contrast pair, each from 0
 * to 1, and shows the pair as a horizontal and a vertical crosshair line. Brightness follows the
 * vertical position and grows downward, while Contrast follows the horizontal position and grows
 * leftward. Pressing the mouse starts a drag and captures the pointer, moving sets both values,
 * and releasing ends the drag. Any change to either property, and any resize, redraws the
 * crosshair. After each pointer-driven update, a bubbling BrightnessContrastChanged event is
 * raised once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Path=System.Windows.Shapes.Path;

namespace NORVOLOR.Mustang.Controls.BrightnessContrastDialog
{
    /// <summary>
    /// Interaction logic for BrightnessContrastBase.xaml
    /// </summary>
    public partial class BrightnessContrastBase : UserControl
    {
        #region Events

        public event RoutedEventHandler BrightnessContrastChanged
        {
            add {this.AddHandler(BrightnessContrastChangedEvent, value);}
            remove {this.RemoveHandler(BrightnessContrastChangedEvent, value);}
        }

        public static readonly RoutedEvent BrightnessContrastChangedEvent =
           EventManager.RegisterRoutedEvent("BrightnessContrastChanged", RoutingStrategy.Bubble,
           typeof(RoutedEventHandler), typeof(BrightnessContrastBase));


        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty BrightnessProperty =
           DependencyProperty.Register("Brightness", typeof(double), typeof(BrightnessContrastBase),
           new FrameworkPropertyMetadata(0.5,
              FrameworkPropertyMetadataOptions.AffectsRender,
              ValuesChanged));

        public static readonly DependencyProperty ContrastProperty =
           DependencyProperty.Register("Contrast", typeof(double), typeof(BrightnessContrastBase),
        new FrameworkPropertyMetadata(0.5,
              FrameworkPropertyMetadataOptions.AffectsRender,
              ValuesChanged));

        #endregion

        #region Properties

        /// <summary>
        /// The brightness of the controlled image
        /// </summary>
        [System.ComponentModel.Description("The brightness of the controlled image"),
        System.ComponentModel.Category("Common Properties")]
        public double Brightness
        {
            get { return (double)GetValue(BrightnessProperty); }
            set { SetValue(BrightnessProperty, value); }
        }

        /// <summary>
        /// The contrast of the controlled image
        /// </summary>
        [System.ComponentModel.Description("The contrast of the controlled image"),
        System.ComponentModel.Category("Common Properties")]
        public double Contrast
        {
            get { return (double)GetValue(ContrastProperty); }
            set { SetValue(ContrastProperty, value); }
        }

        #endregion

        /// <summary>
        /// Set on mouse down and cleared on mouse up, so mouse moves only change values while the
        /// button is held.
        /// </summary>
        bool dragging = false;
        /// <summary>
        /// True only while SetNewValue is assigning both properties in turn.
        /// </summary>
        bool inBatchBCUpdate = false;

        /// <summary>
        /// Lets code that reacts to a single property change tell that the other value of the pair
        /// may not be updated yet.
        /// </summary>
        public bool InBatchBCUpdate
        {
            get { return inBatchBCUpdate; }
        }

        public BrightnessContrastBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shared change callback for both properties, so a value set from code or a binding also
        /// moves the crosshair.
        /// </summary>
        private static void ValuesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs evArgs)
        {
           BrightnessContrastBase dialog = obj as BrightnessContrastBase;
           if(dialog != null)
           {
              dialog.SetCrossHairLocation();
           }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetCrossHairLocation();
        }

        /// <summary>
        /// Turns the two values into line positions, for example Contrast 0.25 on a 200-wide
        /// control gives x = 200 - 50 = 150, and Brightness 0.4 on a 100-high control gives y = 40.
        /// </summary>
        private void SetCrossHairLocation()
        {
            double x = ActualWidth - (ActualWidth * Contrast);
            double y = ActualHeight * Brightness;
            // Infinite or NaN results, from out-of-range property values, are replaced so that the
            // line coordinates stay finite.
            if (double.IsNegativeInfinity(x))
                x = 0;
            if (double.IsPositiveInfinity(x))
                x = ActualWidth;
            if (double.IsNaN(x))
                x = 0;

            if (double.IsNegativeInfinity(y))
                y = 0;
            if (double.IsPositiveInfinity(y))
                y = ActualHeight;
            if (double.IsNaN(y))
                y = 0;

            // Values outside 0 to 1 would put a line outside the control, so both positions are
            // clamped to its size.
            if (x < 0) x = 0;
            if (y < 0) y = 0;
            if (x > ActualWidth) x = ActualWidth;
            if (y > ActualHeight) y = ActualHeight;

            brightnessLine.X1 = 0;
            brightnessLine.Y1 = y;
            brightnessLine.X2 = ActualWidth;
            brightnessLine.Y2 = y;
            contrastLine.X1 = x;
            contrastLine.Y1 = 0;
            contrastLine.X2 = x;
            contrastLine.Y2 = ActualHeight;
        }

        /// <summary>
        /// Inverts the mapping in SetCrossHairLocation, for example a point at (50, 30) on a
        /// 200x100 control gives Brightness 0.3 and Contrast (200 - 50) / 200 = 0.75.
        /// </summary>
        private void SetNewValue(Point location)
        {
            // Each assignment below fires ValuesChanged by itself, so the flag marks the window
            // where only one of the two values is new.
            inBatchBCUpdate = true;
            Brightness = Math.Max(0, Math.Min(location.Y / ActualHeight, 1));
            Contrast = Math.Max(0, Math.Min((ActualWidth - location.X) / ActualWidth, 1));
            SetCrossHairLocation();
            inBatchBCUpdate = false;
            // Raised after the flag is cleared, so handlers see both values final and a single
            // event per pointer update.
            RaiseEvent(new RoutedEventArgs(BrightnessContrastChangedEvent));
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            dragging = true;
            Point point = e.GetPosition(this);
            SetNewValue(point);
            // With capture, the drag keeps working after the pointer leaves the panel, and a point
            // such as y = -10 is clamped to Brightness 0.
            basePanel.CaptureMouse();
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            dragging = false;
            basePanel.ReleaseMouseCapture();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                Point point = e.GetPosition(this);
                SetNewValue(point);
            }
        }
    }
}
