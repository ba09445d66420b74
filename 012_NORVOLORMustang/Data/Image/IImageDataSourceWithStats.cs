namespace NORVOLOR.Mustang.Data.Image
{
    /// <summary>
    /// An image data source whose value statistics (for a histogram) can be listened to.
    /// </summary>
    public interface IImageDataSourceWithStats : IImageDataSource
    {
    }
}
