/*
 * Shows, in a hover panel, which map reference coordinate system orientation is in use, and lets
 * the panel export itself as an image. Setting Omega runs a change callback that picks the name of
 * a matching icon and stores it in ReadOnlyOmegaIconName. The XAML can bind to that name because
 * the control is its own DataContext. Through IHoverViewer the panel reports that it supports
 * export and returns an ExportImageView built from a fresh
 * MapReferenceCoordinateSystemViewerExport of itself.
 */
using NORVOLOR.Mustang.Controls.ExportImage;
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// Interaction logic for MapReferenceCoordinateSystemHoverViewer.xaml
    /// </summary>
    public partial class MapReferenceCoordinateSystemHoverViewer : UserControl, IHoverViewer
    {
        #region Fields

        public static readonly DependencyProperty HoverViewTitleProperty =
            DependencyProperty.Register(
                "HoverViewTitle",
                typeof(string),
                typeof(MapReferenceCoordinateSystemHoverViewer));

        /// <summary>
        /// Changes are routed through OnOmegaChanged, which keeps the icon name in step with the
        /// angle.
        /// </summary>
        public static readonly DependencyProperty OmegaProperty =
            DependencyProperty.Register(
                "Omega",
                typeof(MapReferenceCoordinateSystemAngle),
                typeof(MapReferenceCoordinateSystemHoverViewer),
                new FrameworkPropertyMetadata(
                    MapReferenceCoordinateSystemAngle.Angle0,
                    FrameworkPropertyMetadataOptions.None,
                    new PropertyChangedCallback(OnOmegaChanged)));

        /// <summary>
        /// This default equals the name OnOmegaChanged picks for Angle0. Omega starts at Angle0 and
        /// the callback runs only when Omega actually changes, so changing one default without the
        /// other leaves the icon out of step.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyOmegaIconNameProperty =
            DependencyProperty.Register(
                "ReadOnlyOmegaIconName",
                typeof(string),
                typeof(MapReferenceCoordinateSystemHoverViewer),
                new FrameworkPropertyMetadata("EBSDMapAxis0LargeIcon")
            );

        #endregion Fields

        #region Constructor

        public MapReferenceCoordinateSystemHoverViewer()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        #endregion Constructor

        #region Definition

        public string HoverViewTitle
        {
            get
            {
                return (string)GetValue(HoverViewTitleProperty);

            }
            set
            {
                SetValue(HoverViewTitleProperty, value);
            }
        }

        public MapReferenceCoordinateSystemAngle Omega
        {
            get { return (MapReferenceCoordinateSystemAngle)GetValue(OmegaProperty); }
            set { SetValue(OmegaProperty, value); }
        }

        public string ReadOnlyOmegaIconName
        {
            get { return (string)GetValue(ReadOnlyOmegaIconNameProperty); }
            set { SetValue(ReadOnlyOmegaIconNameProperty, value); }
        }

        #endregion Definition

        #region Property Changed Callbacks

        /// <summary>
        /// The property is registered only on this type, so the sender can be cast directly before
        /// the call is forwarded to the instance method.
        /// </summary>
        private static void OnOmegaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MapReferenceCoordinateSystemHoverViewer)d).OnOmegaChanged();
        }

        private void OnOmegaChanged()
        {
            // Each of the four handled angles maps to its own icon, and a value outside these
            // cases leaves the previous icon name in place.
            switch (Omega)
            {
                case MapReferenceCoordinateSystemAngle.Angle0:
                    ReadOnlyOmegaIconName = "EBSDMapAxis0LargeIcon";
                    break;
                case MapReferenceCoordinateSystemAngle.Angle180:
                    ReadOnlyOmegaIconName = "EBSDMapAxis180LargeIcon";
                    break;
                case MapReferenceCoordinateSystemAngle.AngleNegative90:
                    ReadOnlyOmegaIconName = "EBSDMapAxisNegative90LargeIcon";
                    break;
                case MapReferenceCoordinateSystemAngle.AnglePositive90:
                    ReadOnlyOmegaIconName = "EBSDMapAxisPositive90LargeIcon";
                    break;
            }
        }

        #endregion Property Changed Callbacks

        #region IHoverViewer Implementation

        public bool SupportsExport
        {
            get { return true; }
        }

        public ExportImageView ExportImageView
        {
            get
            {
                // A new export object is created on each read of this property, so every export
                // clones the panel in its current state.
                MapReferenceCoordinateSystemViewerExport export = new MapReferenceCoordinateSystemViewerExport(this);
                return export == null ? null : export.ConstructExportImageView();
            }
        }
        #endregion IHoverViewer Implementation
    }
}
