using NORVOLOR.Mustang.Data.Regions;
using NORVOLOR.Mustang.Controls.ImageViewers;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    /// <summary>
    /// An editor tool that is used for selecting a bounding box region.
    /// </summary>
    public class MultiLineSelectionEditorTool : RectangleSelectionEditorTool
    {
        /// <summary>
        /// Construct a default instance of the MultiLineSelectionEditorTool class.
        /// </summary>
        public MultiLineSelectionEditorTool(ISelectionStrategy strategy)
            : base(strategy)
        { 
        }

        /// <summary>
        /// Construct a default instance of the MultiLineSelectionEditorTool class.
        /// </summary>
        public MultiLineSelectionEditorTool() : this(new MicroscopeImageViewerSelectionStrategy()) { }

        /// <summary>
        /// Creates a and returns a new instance of the region type associated with this editor tool.
        /// </summary>
        /// <returns>A MultiLineRegion.</returns>
        protected override RegionBase CreateSelectionRegion()
        {
            // An empty region at the origin; its bounds are filled in as the user drags.
            return new MultiLineRegion(new Point(), new Size());
        }
    }
}
