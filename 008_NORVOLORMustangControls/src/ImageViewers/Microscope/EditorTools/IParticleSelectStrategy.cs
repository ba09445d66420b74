namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    /// <summary>
    /// The strategy of the particle point selection tool: a selection strategy that also takes the
    /// clicked image point. The application hands it to the tool.
    /// </summary>
    public interface IParticleSelectStrategy : ISelectionStrategy, IImagePointSelectionStrategy
    {
    }
}
