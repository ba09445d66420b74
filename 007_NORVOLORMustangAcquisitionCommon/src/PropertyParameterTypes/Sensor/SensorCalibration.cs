namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Sensor
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A data class to describe the how to calibrate the temperature sensors
    /// </summary>
    /// <remarks>
    /// This represents the parameter value used by the SetPropertyValue() method
    /// </remarks>
    [DataContract(Name = "SensorCalibration", Namespace = "http://schemas.example/saturn/common/sensor")]
    public class SensorCalibration
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="SensorCalibration"/> class.
        /// </summary>
        /// <param name="tOffset">Temperature offset, in degrees Kelvin</param>
        /// <param name="vOffset">Voltage offset, in Volts</param>
        /// <param name="vPerC">Voltage rate of change per degree Celsius</param>
        public SensorCalibration(float tOffset, float vOffset, float vPerC)
        {
            // The temperature offset is in Kelvin, while the slope in VPerC is per degree Celsius.
            // A one-degree step has the same size in both scales, so the slope applies unchanged.
            this.TOffset = tOffset;
            // The voltage offset is in Volts, matching the units of VPerC.
            this.VOffset = vOffset;
            // VPerC is in volts per degree Celsius. For example, 0.01 means a 10 K rise changes
            // the voltage by 0.1 V.
            this.VPerC = vPerC;
        }

        /// <summary>
        /// Gets or sets the temperature offset, in degrees Kelvin.
        /// </summary>
        /// <value>
        /// The temperature offset, in degrees Kelvin.
        /// </value>
        [DataMember]
        public float TOffset { get; set; }

        /// <summary>
        /// Gets or sets the voltage offset, in Volts.
        /// </summary>
        /// <value>
        /// The voltage offset, in Volts.
        /// </value>
        [DataMember]
        public float VOffset { get; set; }

        /// <summary>
        /// Gets or sets the voltage rate of change per degree Celsius.
        /// </summary>
        /// <value>
        /// The voltage rate of change per degree Celsius.
        /// </value>
        [DataMember]
        public float VPerC { get; set; }
    }
}
