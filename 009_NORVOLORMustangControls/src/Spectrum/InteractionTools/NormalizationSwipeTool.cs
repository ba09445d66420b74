/*
 * A swipe selection tool fixed to the normalization selection strategy.
 */
namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools;

public class NormalizationSwipeTool : SwipeSelectionTool
{
	public NormalizationSwipeTool()
		: base(new NormalizationSelectionStrategy())
	{
	}
}
