/*
 * Shows an inverse pole figure legend in a window and lets the user copy, print, email or save it
 * as an image. The window's XAML binds to the window's own dependency properties, which hold the
 * phase, the index notation, the legacy coordinate flag and a colour. Each toolbar click maps to
 * one Task value. PerformTask then builds a fresh export of the named legendVisual element and
 * runs the matching quick action.
 */
using NORVOLOR.Mustang.Controls.ExportImage;
using System.Windows;
using System.Windows.Controls;
using NORVOLOR.Mustang.Data.Ebsd.Crystallography;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// Interaction logic for IPFLegendWindow.xaml
    /// </summary>
    public partial class IPFLegendWindow : Window
    {
        /// <summary>
        /// Registered under the name IPFPhase with type PhaseBase. The IPFPhase property below
        /// reads and writes through this field, so any value stored in it must be a PhaseBase.
        /// </summary>
        public static readonly DependencyProperty VisualProperty =
            DependencyProperty.Register(
                "IPFPhase",
                typeof(PhaseBase),
                typeof(IPFLegendWindow));

        public static readonly DependencyProperty UseFourIndicesProperty =
            DependencyProperty.Register(
                "UseFourIndices",
                typeof(bool),
                typeof(IPFLegendWindow));

        /// <summary>
        /// AffectsRender makes a change of this flag invalidate rendering, so the legend is redrawn
        /// when the view switches between legacy and current coordinates.
        /// </summary>
        public static readonly DependencyProperty DisplayLegacyIPFProperty =
            DependencyProperty.Register(
                "DisplayLegacyIPF",
                typeof(bool),
                typeof(IPFLegendWindow),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(
                "Color",
                typeof(System.Windows.Media.Color),
                typeof(IPFLegendWindow));

        public IPhase IPFPhase
        {
            get { return (PhaseBase)GetValue(VisualProperty); }
            set { SetValue(VisualProperty, value); }
        }

        public bool UseFourIndices
        {
            get { return (bool)GetValue(UseFourIndicesProperty); }
            set { SetValue(UseFourIndicesProperty, value); }
        }

        /// <summary>
        /// Use the legacy IPF coordinate system. Default value is false.
        /// </summary>
        public bool DisplayLegacyIPF
        {
            get { return (bool)GetValue(DisplayLegacyIPFProperty); }
            set { SetValue(DisplayLegacyIPFProperty, value); }
        }

        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public IPFLegendWindow()
        {
            InitializeComponent();
            // Making the window its own data context lets the XAML bind directly to IPFPhase,
            // UseFourIndices, DisplayLegacyIPF and Color.
            this.DataContext = this;
        }

        private enum Task
        {
            Copy,
            Print,
            Email,
            Save
        }

        private void PerformTask(Task taskToDo)
        {
            // A new export is built on every call, so each action captures legendVisual as it
            // looks at the moment of the click.
            ImageKeyExport imageKeyExport = new ImageKeyExport(legendVisual);
            ExportImageView exportControl = imageKeyExport.ConstructExportImageView();
            // An enum value with no case here leaves the switch without doing anything.
            switch (taskToDo)
            {
                case Task.Copy:
                    exportControl.QuickCopy();
                    break;
                case Task.Email:
                    exportControl.QuickEmail();
                    break;
                case Task.Print:
                    exportControl.QuickPrint();
                    break;
                case Task.Save:
                    exportControl.QuickSave();
                    break;
            }
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            PerformTask(Task.Copy);
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            PerformTask(Task.Print);
        }

        private void Email_Click(object sender, RoutedEventArgs e)
        {
            PerformTask(Task.Email);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            PerformTask(Task.Save);
        }
    }
}
