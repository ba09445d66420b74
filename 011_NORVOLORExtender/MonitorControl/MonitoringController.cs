using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.MonitorControl
{
    /// <summary>
    /// Live status of the instrument's ED devices.
    /// </summary>
    internal sealed class MonitoringController : IMonitoringController
    {
        /// <inheritdoc />
        public IReadOnlyDictionary<string, IEdDeviceStatus> EdStatus { get; } =
            EdHardware.Detectors.Values.ToDictionary(d => d.EdDeviceId, d => (IEdDeviceStatus)new EdDeviceStatus(d));

        private sealed class EdDeviceStatus : IEdDeviceStatus
        {
            private readonly EdDetector detector;

            public EdDeviceStatus(EdDetector detector)
            {
                this.detector = detector;
            }

            public int OutputRate
            {
                get { return (int)System.Math.Round(detector.OutputCountRate); }
            }

            public double DeadTime
            {
                get { return detector.DeadTimePercent; }
            }

            /// <summary>
            /// Gets the device, its output rate and its dead time, as the status bar shows them.
            /// </summary>
            public override string ToString()
            {
                return $"{detector.EdDeviceId}: {OutputRate} cps, {DeadTime:F1} % dead time";
            }
        }
    }
}
