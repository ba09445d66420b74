namespace NORVOLOR.Mustang.Data.Image
{
    /// <summary>
    /// A source of image data, with the area of the specimen it was acquired from.
    /// </summary>
    public interface IImageDataSource
    {
        /// <summary>The acquisition area (a ScannedAreaOfInterest for a scanned image), or null.</summary>
        object AcquisitionArea { get; }
    }
}
