using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.CCDM
{
    /// <summary>
    /// setFunctionalModulePowerState
    /// </summary>
    [DataContract(Name = "FunctionalModulePowerState", Namespace = "http://vendor.example/saturn/common/ccdm")]
    public class FunctionalModulePowerState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalModulePowerState"/> class.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="powerDown">if set to <c>true</c> [power down].</param>
        public FunctionalModulePowerState(int port, bool powerDown)
        {
            // Port is fixed after construction, but PowerDown stays publicly settable, so one
            // instance can be reused to switch the same port on or off.
            Port = port;
            PowerDown = powerDown;
        }

        /// <summary>
        /// Gets the port.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        [DataMember]
        public int Port { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether [power down].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [power down]; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool PowerDown { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Port: {0}, Power down: {1}", Port, PowerDown);
        }
    }
}
