namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;

    /// <summary>
    /// Names a functional component of one device: the device's serial number and the component's id.
    /// </summary>
    [DataContract(Name = "TargetComponentInfo", Namespace = Constants.DataContractNamespace)]
    public class TargetComponentInfo : IEquatable<TargetComponentInfo>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TargetComponentInfo"/> class.
        /// </summary>
        public TargetComponentInfo(uint deviceSerialNumber, byte targetComponentId)
        {
            DeviceSerialNumber = deviceSerialNumber;
            TargetComponentId = targetComponentId;
        }

        /// <summary>Gets the serial number of the device.</summary>
        [DataMember]
        public uint DeviceSerialNumber { get; private set; }

        /// <summary>Gets the id of the component in the device.</summary>
        [DataMember]
        public byte TargetComponentId { get; private set; }

        /// <inheritdoc />
        public bool Equals(TargetComponentInfo other)
        {
            return !ReferenceEquals(other, null) && DeviceSerialNumber == other.DeviceSerialNumber && TargetComponentId == other.TargetComponentId;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as TargetComponentInfo);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (int)DeviceSerialNumber ^ (TargetComponentId << 24);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[serial: {0}, component: {1}]", DeviceSerialNumber, TargetComponentId);
        }

        /// <summary>Compares two targets by their values.</summary>
        public static bool operator ==(TargetComponentInfo left, TargetComponentInfo right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        /// <summary>Compares two targets by their values.</summary>
        public static bool operator !=(TargetComponentInfo left, TargetComponentInfo right)
        {
            return !(left == right);
        }
    }
}
