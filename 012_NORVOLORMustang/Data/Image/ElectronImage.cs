namespace NORVOLOR.Mustang.Data.Image
{
    /// <summary>
    /// An image of an electron detector's signal.
    /// </summary>
    public class ElectronImage : ImageData
    {
        /// <summary>What the detector recorded (an FsdImageInfo for a forescatter diode image).</summary>
        public object ImageInfo { get; set; }
    }
}
