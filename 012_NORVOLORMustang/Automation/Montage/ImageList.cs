namespace NORVOLOR.Mustang.Automation.Montage
{
    /// <summary>
    /// The images a montage viewer is given to show, which its caller sets as a whole.
    /// </summary>
    public class ImageList
    {
    }
}
