namespace NORVOLOR.Mustang.Data.Image.EbsdMap
{
    /// <summary>
    /// The image data of a map made from EBSD data (phase, orientation, band contrast and the
    /// like), as a layer of a layered map.
    /// </summary>
    public class EbsdMapImage : ImageData
    {
    }
}
