using System.Collections.Generic;

namespace NORVOLOR.Extender.MonitorControl
{
    /// <summary>
    /// Live status of the ED devices.
    /// </summary>
    public interface IMonitoringController
    {
        /// <summary>
        /// Gets each ED device's status, by ED device id.
        /// </summary>
        IReadOnlyDictionary<string, IEdDeviceStatus> EdStatus { get; }
    }
}
