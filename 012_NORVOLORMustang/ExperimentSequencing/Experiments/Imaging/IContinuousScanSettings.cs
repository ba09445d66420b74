using System.ComponentModel;
using System.Windows;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.ExperimentSequencing.Experiments.Imaging
{
    /// <summary>
    /// A reduced (raster) scan region of the continuous imaging scan.
    /// </summary>
    public class ReducedScanRectangleRegion : RectangleRegion
    {
        public ReducedScanRectangleRegion(Point location, Size size) : base(location, size)
        {
        }
    }

    /// <summary>
    /// The settings of the continuous imaging scan and its reduced raster region, handed to the
    /// reduced-scan selection tool by the application.
    /// </summary>
    public interface IContinuousScanSettings : INotifyPropertyChanged
    {
        bool ContinuousScanEnabled { get; }

        bool RasterScanOn { get; }

        ReducedScanRectangleRegion RasterScanRegion { get; set; }

        /// <summary>Whether the region may be scanned (lies in the field, is large enough).</summary>
        bool IsValidRasterScanRegion(RegionBase region);
    }
}
