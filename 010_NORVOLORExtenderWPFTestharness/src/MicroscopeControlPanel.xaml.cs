using System.Globalization;
using System.Linq;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// Shows what the Extender reports of the microscope's scan: whether it is connected, the
    /// dwell times, scan sizes and input sources it offers.
    /// </summary>
    public partial class MicroscopeControlPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MicroscopeControlPanel"/> class.
        /// </summary>
        public MicroscopeControlPanel()
        {
            InitializeComponent();

            var capabilities = OIHelper.ImageSettings.ImageCapabilities;
            var scanCapabilities = OIHelper.ImageSettings.ScanCapabilities;
            tbConnection.Text = capabilities.HasHardwareConnection ? "Connected" : "Not connected";
            tbDwellRange.Text = string.Format(CultureInfo.CurrentCulture, "{0} - {1}",
                capabilities.MinimumImageDwellMicroseconds, capabilities.MaximumImageDwellMicroseconds);
            tbScanSizes.Text = string.Join(", ", OIHelper.GetScanSizes(scanCapabilities.MinimumPixelSize, scanCapabilities.MaximumPixelSize));
            tbInputSources.Text = string.Join(", ", capabilities.AllowedImageSources.Select(x => x.InputSourceType));
        }
    }
}
