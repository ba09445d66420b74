/*
 * A clickable key entry for an IPF image layer, holding a label, a phase, a color and display
 * flags as dependency properties. Clicking the item in visibility-toggling mode flips the bound
 * layer's visibility, and the item dims to 40% opacity while the layer is hidden. The expand
 * button opens at most one legend window per item and copies the phase, index, color and legacy
 * settings into it when the window is created. The minimize box is stripped from that window
 * through Win32 style calls once its handle exists. The window reference is cleared when the
 * window closes or the item unloads.
 */
namespace NORVOLOR.Mustang.Controls.ImageKey
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using NORVOLOR.Mustang.Data.Ebsd.Crystallography;
    using NORVOLOR.Mustang.Data.Image;
    using NORVOLOR.Mustang.Controls.Properties;

    /// <summary>
    /// Interaction logic for IPFImageKeyItem.xaml
    /// </summary>
    public partial class IPFImageKeyItem : UserControl
    {
        /// <summary>
        /// Index passed to GetWindowLong/SetWindowLong to read or write the window's style bits.
        /// </summary>
        private const int GWL_STYLE = -16;

        /// <summary>
        /// Style bit that is cleared from the legend window's style.
        /// </summary>
        private const int WS_MINIMIZEBOX = 0x20000;

        /// <summary>
        /// The legend window opened by this item, or null when none is open; set in
        /// ExpandIPFKey_Click and cleared by IpfLegendWindow_Closed or IPFImageKeyItem_Unloaded.
        /// </summary>
        Window ipfLegendWindow;

        #region Dependency properties

        /// <summary>
        /// Text label
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text",
                typeof(string),
                typeof(IPFImageKeyItem));

        /// <summary>
        /// Gets/sets the text for this ImageKey
        /// </summary>
        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Text brush
        /// </summary>
        public static readonly DependencyProperty TextBrushProperty =
            DependencyProperty.Register(
                "TextBrush",
                typeof(Brush),
                typeof(IPFImageKeyItem));

        /// <summary>
        /// Gets/sets the text brush for this ImageKey
        /// </summary>
        public Brush TextBrush
        {
            get { return (Brush)this.GetValue(TextBrushProperty); }
            set { this.SetValue(TextBrushProperty, value); }
        }

        /// <summary>
        /// Determines which phase to display.
        /// </summary>
        public static readonly DependencyProperty VisualProperty =
            DependencyProperty.Register(
                "IPFPhase",
                typeof(PhaseBase),
                typeof(IPFImageKeyItem));

        /// <summary>
        /// Gets/sets which phase we want to display IPF.
        /// </summary>
        public IPhase IPFPhase
        {
            // The stored value is read back as PhaseBase, the type the property was registered
            // with, even though the property is exposed as IPhase.
            get { return (PhaseBase)this.GetValue(VisualProperty); }
            set { this.SetValue(VisualProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default is false (three indices).
        /// </summary>
        public static readonly DependencyProperty UseFourIndicesProperty =
            DependencyProperty.Register(
                "UseFourIndices",
                typeof(bool),
                typeof(IPFImageKeyItem));

        /// <summary>
        /// If true, Miller-Bravais indices for Hexagonal, Trigonal (hR), and Rhombohedral (hP) are displayed, otherwise
        /// they will use the conventional three indices.
        /// </summary>
        public bool UseFourIndices
        {
            get { return (bool)this.GetValue(UseFourIndicesProperty); }
            set { this.SetValue(UseFourIndicesProperty, value); }
        }

        /// <summary>
        /// The image layer associated with this view
        /// </summary>
        public static readonly DependencyProperty ImageLayerProperty =
            DependencyProperty.Register(
                "ImageLayer",
                typeof(ImageLayer),
                typeof(IPFImageKeyItem),
                new UIPropertyMetadata(new PropertyChangedCallback(OnImageLayerChanged)));

        /// <summary>
        /// Assigning a new layer runs OnImageLayerChanged, which sets the item's opacity from the
        /// layer's Visible flag.
        /// </summary>
        public ImageLayer ImageLayer
        {
            get { return (ImageLayer)this.GetValue(ImageLayerProperty); }
            set { this.SetValue(ImageLayerProperty, value); }
        }

        /// <summary>
        /// How this item should be displayed in the image key
        /// </summary>
        public static readonly DependencyProperty ImageKeyModeProperty =
            DependencyProperty.Register(
                "ImageKeyMode",
                typeof(ImageKeyMode),
                typeof(IPFImageKeyItem));

        public ImageKeyMode ImageKeyMode
        {
            get { return (ImageKeyMode)this.GetValue(ImageKeyModeProperty); }
            set { this.SetValue(ImageKeyModeProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the legacy IPF is shown unless a caller turns it off.
        /// </summary>
        public static readonly DependencyProperty DisplayLegacyIPFProperty =
            DependencyProperty.Register(
                "DisplayLegacyIPF",
                typeof(bool), typeof(IPFImageKeyItem),
                new PropertyMetadata(true));

        /// <summary>
        /// Indicates whether or not we display the legacy IPF in addition to Bravais IPF for hexagonal/rhombohedral;
        /// </summary>
        public bool DisplayLegacyIPF
        {
            get => (bool)this.GetValue(DisplayLegacyIPFProperty);
            set => this.SetValue(DisplayLegacyIPFProperty, value);
        }

        /// <summary>
        /// Defaults to gray and is copied into the legend window when that window is created.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
           DependencyProperty.Register(
               "Color",
               typeof(Color),
               typeof(IPFImageKeyItem),
               new PropertyMetadata(Colors.Gray));

        public Color Color
        {
            get { return (Color)this.GetValue(ColorProperty); }
            set { this.SetValue(ColorProperty, value); }
        }

        #endregion Dependency properties

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public IPFImageKeyItem()
        {
            this.InitializeComponent();
            // Closes any open legend window when the item leaves the visual tree, so the window
            // does not outlive its key.
            this.Unloaded += this.IPFImageKeyItem_Unloaded;
        }


        private void IPFImageKeyItem_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.ipfLegendWindow != null)
            {
                this.ipfLegendWindow.Close();
                this.ipfLegendWindow = null;
            }
        }

        /// <summary>
        /// User32 entry points used to read and rewrite a window's style value.
        /// </summary>
        private static class NativeMethods
        {
            [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "GetWindowLong")]
            internal static extern int GetWindowLong(IntPtr hWnd, int index);

            [System.Runtime.InteropServices.DllImport("User32", EntryPoint = "SetWindowLong")]
            internal static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);
        }

        /// <summary>
        /// Static handler shared by all legend windows, which finds its window through sender. It
        /// runs once the window has a native handle, because the style can only be changed after
        /// that.
        /// </summary>
        private static void OnWindowSourceInitialized(object sender, EventArgs e)
        {
            var window = (Window)sender;
            // Detaches itself so the handler runs once per window.
            window.SourceInitialized -= OnWindowSourceInitialized;

            var helper = new WindowInteropHelper(window);
            var handle = helper.Handle;

            var styles = NativeMethods.GetWindowLong(handle, GWL_STYLE);
            // Clears only the 0x20000 bit and keeps every other style bit as it was.
            styles &= ~WS_MINIMIZEBOX;

            NativeMethods.SetWindowLong(handle, GWL_STYLE, styles);
        }

        /// <summary>
        /// Dropping the reference makes the next expand click create a new window instead of
        /// activating a closed one.
        /// </summary>
        void IpfLegendWindow_Closed(object sender, EventArgs e)
        {
            this.ipfLegendWindow = null;
        }

        #endregion Constructors

        #region Event handlers

        /// <summary>
        /// Forwards the static property callback to the instance that owns the changed property.
        /// </summary>
        private static void OnImageLayerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var view = obj as IPFImageKeyItem;
            view?.OnImageLayerChanged();
        }

        /// <summary>
        /// Does nothing for a null layer, so the item keeps its current opacity. This class calls
        /// it only when the layer reference changes or when a click toggles the layer, so it does
        /// not see Visible changes made elsewhere.
        /// </summary>
        private void OnImageLayerChanged()
        {
            if (this.ImageLayer != null)
            {
                this.Opacity = this.ImageLayer.Visible ? 1 : 0.4;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // If we're using this item as a way of toggling an image layer, let's do it.
            if (this.ImageKeyMode == ImageKeyMode.VisibilityToggling && this.ImageLayer != null)
            {
                this.ImageLayer.Visible = !this.ImageLayer.Visible;
                // Needed because flipping Visible does not raise the ImageLayer property callback.
                this.OnImageLayerChanged();
            }

            // The press is marked handled in every mode, not just in toggling mode, so it does not
            // bubble to parent elements.
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Handled for the same reason as the press, so parents never see an unmatched
            // button-up.
            e.Handled = true;
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// The first click creates and shows the window. Later clicks restore it if it is minimized
        /// and bring it to the front, so only one window exists per item.
        /// </summary>
        private void ExpandIPFKey_Click(object sender, RoutedEventArgs e)
        {
            if (this.ipfLegendWindow == null)
            {
                this.ipfLegendWindow = new IPFLegendWindow
                {
                    IPFPhase = this.IPFPhase,
                    UseFourIndices = this.UseFourIndices,
                    Color = this.Color,
                    DisplayLegacyIPF = this.DisplayLegacyIPF
                };
                // Makes the legend window an owned window of the application's main window.
                this.ipfLegendWindow.Owner = Application.Current.MainWindow;
                // The title is built once, for example the resource title followed by " - " and
                // the label. Later changes to Text do not update it.
                this.ipfLegendWindow.Title = $"{NORVOLOR.Mustang.Controls.Properties.Resources.IPFLegendTitle} - {this.Text}";
                // Must be attached before Show, because the native handle is created during Show.
                this.ipfLegendWindow.SourceInitialized += OnWindowSourceInitialized;
                this.ipfLegendWindow.Closed += this.IpfLegendWindow_Closed;
                this.ipfLegendWindow.Show();
            }
            else
            {
                // Restores the window before Activate if it is minimized, so the window becomes
                // visible again.
                if (this.ipfLegendWindow.WindowState == WindowState.Minimized)
                {
                    this.ipfLegendWindow.WindowState = WindowState.Normal;
                }

                this.ipfLegendWindow.Activate();
            }
        }
        #endregion Event handlers
    }
}
