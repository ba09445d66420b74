/*
 * A brightness and contrast control that holds Brightness and Contrast as dependency properties
 * and turns calls to its private handlers into three bubbling routed events that ancestor elements
 * can subscribe to. The brightness-changed handler checks a shared batch flag, read from the
 * static BrightnessContrastBaseControl.InBatchBCUpdate, and raises nothing while a batch is in
 * progress. The auto and reset handlers always raise their events. Two Visibility properties, both
 * Visible by default, control whether the auto and reset buttons are shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls.BrightnessContrastDialog
{
    /// <summary>
    /// Interaction logic for BrightnessContrastCombo.xaml
    /// </summary>
    public partial class BrightnessContrastCombo : UserControl
    {
        /// <summary>
        /// Bubble routing sends the event from this control up through its ancestors, so any parent
        /// element can handle it without holding a reference to the control.
        /// </summary>
        public static readonly RoutedEvent BrightnessContrastChangedEvent =
            EventManager.RegisterRoutedEvent(nameof (BrightnessContrastChanged),
                RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (BrightnessContrastCombo));
        /// <summary>
        /// The add and remove accessors store handlers with the routed event system through
        /// AddHandler and RemoveHandler instead of in a delegate field.
        /// </summary>
        public event RoutedEventHandler BrightnessContrastChanged
        {
            add { AddHandler(BrightnessContrastChangedEvent, value); }
            remove { RemoveHandler(BrightnessContrastChangedEvent, value); }
        }

        public event RoutedEventHandler AutoBrightnessContrast
        {
            add { AddHandler(AutoBrightnessContrastEvent, value); }
            remove { RemoveHandler(AutoBrightnessContrastEvent, value); }
        }

        public event RoutedEventHandler ResetBrightnessContrast
        {
            add { AddHandler(ResetBrightnessContrastEvent, value); }
            remove { RemoveHandler(ResetBrightnessContrastEvent, value); }
        }

        /// <summary>
        /// Registered the same way as BrightnessContrastChangedEvent. Its handler below has no
        /// batch check.
        /// </summary>
        public static readonly RoutedEvent AutoBrightnessContrastEvent =
            EventManager.RegisterRoutedEvent(nameof (AutoBrightnessContrast),
                RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (BrightnessContrastCombo));


        public static readonly RoutedEvent ResetBrightnessContrastEvent =
            EventManager.RegisterRoutedEvent(nameof(ResetBrightnessContrast),
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BrightnessContrastCombo));

        /// <summary>
        /// Returns the AutoBrightnessButton element typed only as UIElement, so callers get the
        /// element without depending on its concrete type.
        /// </summary>
        public UIElement AutoBrightness
        {
            get { return AutoBrightnessButton; }
        }
        /// <summary>
        /// The default is 0.0. AffectsRender invalidates rendering each time the value changes.
        /// </summary>
        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register(nameof(Brightness), typeof(double),
           typeof(BrightnessContrastCombo), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        [System.ComponentModel.Description("The brightness of the controlled image")]
        [System.ComponentModel.Category("Common Properties")]
        public double Brightness
        {
            get { return (double)GetValue(BrightnessProperty); }
            set { SetValue(BrightnessProperty, value); }
        }

        /// <summary>
        /// The default is 0.0, with the same metadata as BrightnessProperty.
        /// </summary>
        public static readonly DependencyProperty ContrastProperty = DependencyProperty.Register(nameof(Contrast), typeof(double),
          typeof(BrightnessContrastCombo), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        [System.ComponentModel.Description("The contrast of the controlled image")]
        [System.ComponentModel.Category("Common Properties")]
        public double Contrast
        {
            get { return (double)GetValue(ContrastProperty); }
            set { SetValue(ContrastProperty, value); }
        }

        /// <summary>
        /// Defaults to Visible, so the reset button shows unless a caller sets it to Hidden or
        /// Collapsed.
        /// </summary>
        public static readonly DependencyProperty ResetBrightnessContrastButtonVisibilityProperty = DependencyProperty.Register(
            nameof(ResetBrightnessContrastButtonVisibility), typeof(Visibility), typeof(BrightnessContrastCombo),
            new PropertyMetadata(Visibility.Visible));

        public Visibility ResetBrightnessContrastButtonVisibility
        {
            get { return (Visibility)GetValue(ResetBrightnessContrastButtonVisibilityProperty); }
            set { SetValue(ResetBrightnessContrastButtonVisibilityProperty, value); }
        }

        public static readonly DependencyProperty AutoBrightnessButtonVisibilityProperty = DependencyProperty.Register(
            nameof(AutoBrightnessButtonVisibility), typeof(Visibility), typeof(BrightnessContrastCombo),
            new PropertyMetadata(Visibility.Visible));

        public Visibility AutoBrightnessButtonVisibility
        {
            get { return (Visibility)GetValue(AutoBrightnessButtonVisibilityProperty); }
            set { SetValue(AutoBrightnessButtonVisibilityProperty, value); }
        }


        public BrightnessContrastCombo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// While InBatchBCUpdate is true, the call is swallowed and nothing is raised. Otherwise a
        /// new RoutedEventArgs, with this control as its source, bubbles up.
        /// </summary>
        private void OnBrightnessContrastChanged(object sender, RoutedEventArgs e)
        {
            if (!InBatchBCUpdate)
            {
                RaiseEvent(new RoutedEventArgs(BrightnessContrastChangedEvent));
            }
        }

        /// <summary>
        /// Raises the event every time it is called, with no batch check.
        /// </summary>
        private void OnAutoBrightnessContrast(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(AutoBrightnessContrastEvent));
        }

        private void OnResetBrightnessContrast(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ResetBrightnessContrastEvent));
        }

        /// <summary>
        /// Reads a static member of BrightnessContrastBaseControl, so every instance of this
        /// control sees the same value.
        /// </summary>
        public bool InBatchBCUpdate
        {
            get { return BrightnessContrastBaseControl.InBatchBCUpdate; }
        }
    }
}
