namespace NORVOLOR.Mustang.Data.Ed.Spectrum
{
    /// <summary>
    /// The stored WDS point analysis a spectrum belongs to; a viewer only carries it along.
    /// </summary>
    public class WdsPointContainerEntity
    {
    }
}
