/*
 * Exposes whether editing is allowed and the tool's current two-stage reconstruction strategy.
 */
namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public interface ILineObliqueRectSelectionEditorTool
    {
        bool EditingIsAllowed { get; set; }

        ITwoStageSmartLineReconstructionStrategy CurrentStrategy { get; }
    }
}
