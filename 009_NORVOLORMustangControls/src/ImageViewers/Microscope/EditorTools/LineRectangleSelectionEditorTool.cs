using NORVOLOR.Mustang.Data.Regions;
using NORVOLOR.Mustang.Controls.ImageViewers;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    /// <summary>
    /// An editor tool that is used for selecting a bounding box region.
    /// </summary>
    public class LineRectangleSelectionEditorTool : RectangleSelectionEditorTool
    {
        /// <summary>
        /// Fixed at construction, so every region this tool creates has the same orientation.
        /// </summary>
        private readonly bool vertical;

        /// <summary>
        /// Construct a default instance of the LineRectangleSelectionEditorTool class.
        /// </summary>
        public LineRectangleSelectionEditorTool(ISelectionStrategy strategy, bool vertical)
            : base(strategy)
        {
            this.vertical = vertical;
        }

        /// <summary>
        /// Construct a default instance of the LineRectangleSelectionEditorTool class.
        /// </summary>
        public LineRectangleSelectionEditorTool() : this(new MicroscopeImageViewerSelectionStrategy(), false) { }

        /// <summary>
        /// Creates a and returns a new instance of the region type associated with this editor tool.
        /// </summary>
        /// <returns>A LineRectangleRegion.</returns>
        protected override RegionBase CreateSelectionRegion()
        {
            // Each drag starts from an empty region at the origin; the base tool fills in its
            // location and size while the mouse moves.
            return new LineRectangleRegion(new Point(), new Size(), vertical);
        }
    }
}
