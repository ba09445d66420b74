using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NORVOLOR.Mustang.Data.Image.EbsdMap.HoverData;
using NORVOLOR.Mustang.Data.Image.EbsdMap.Settings;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    /// <summary>
    /// Interaction logic for EdsLayersHoverViewer.xaml
    /// </summary>
    public partial class EdsLayersHoverViewer : UserControl, IHoverViewer
    {
        /// <summary>
        /// The included layers for eds map data.
        /// </summary>
        public static readonly DependencyProperty IncludedEdsMapLayersProperty = DependencyProperty.Register(nameof(IncludedEdsMapLayers), typeof(IEnumerable<EDSMapsImageSettingsItem>), typeof(EdsLayersHoverViewer));

        /// <summary>
        /// Gets or sets the list of included layers for eds map data.
        /// </summary>
        public IEnumerable<EDSMapsImageSettingsItem> IncludedEdsMapLayers
        {
            // The value is null until Initialize receives EdsLayersHoverData, so the grid starts
            // empty.
            get { return (IEnumerable<EDSMapsImageSettingsItem>)GetValue(IncludedEdsMapLayersProperty); }
            set { SetValue(IncludedEdsMapLayersProperty, value); }
        }

        /// <summary>
        /// Constructs an instance of the EdsLayersHoverViewer with a default state.
        /// </summary>
        public EdsLayersHoverViewer()
        {
            // DataContext is set to the control itself, so the XAML binding to
            // IncludedEdsMapLayers resolves without a caller-provided context.
            InitializeComponent();

            // We are overriding the datacontext with the local class
            // so that binding works by default when the consumer of
            // this chart doesn't specify any custom bindings.
            DataContext = this;
        }

        /// <summary>
        /// Attaches the specified data to the hover viewer.
        /// </summary>
        /// <param name="hoverData">The data to use for the hover viewer.</param>
        public void Initialize(object hoverData)
        {
            // Hover data of any other type is ignored and the previous layer list is kept.
            if (hoverData is EdsLayersHoverData dataForHover)
            {
                IncludedEdsMapLayers = dataForHover.IncludedEdsMaps;
            }
        }

        /// <summary>
        /// Gets a value indicating if the EdsLayersHoverViewer supports exporting.
        /// </summary>
        /// <remarks>Currently, the EdsLayersHoverViewer does not support any export capabilities.</remarks>
        public bool SupportsExport
        {
            // Returning false means callers should not use ExportImageView, which is always null
            // here.
            get { return false; }
        }

        /// <summary>
        /// Gets the ExportImageView instance that defines the custom behavior for exporting image from this viewer.
        /// </summary>
        public ExportImage.ExportImageView? ExportImageView
        {
            get { return null; }
        }
    }
}
