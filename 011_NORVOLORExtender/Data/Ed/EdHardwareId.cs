using System;

namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// Names an ED device (pulse processor) and its detector. Ids with the same names are equal,
    /// wherever they come from.
    /// </summary>
    public sealed class EdHardwareId : IEquatable<EdHardwareId>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EdHardwareId"/> class.
        /// </summary>
        /// <param name="edDeviceId">The ED device's id.</param>
        /// <param name="detectorDeviceId">The detector's id.</param>
        public EdHardwareId(string edDeviceId, string detectorDeviceId)
        {
            EdDeviceId = edDeviceId;
            DetectorDeviceId = detectorDeviceId;
        }

        /// <summary>Gets the ED device's id.</summary>
        public string EdDeviceId { get; }

        /// <summary>Gets the detector's id.</summary>
        public string DetectorDeviceId { get; }

        /// <summary>Gets the name shown for the device: its ED device and detector.</summary>
        public string DisplayName
        {
            get { return ToString(); }
        }

        /// <summary>Compares two ids by their names.</summary>
        public static bool operator ==(EdHardwareId left, EdHardwareId right)
        {
            return ReferenceEquals(left, right) || (!(left is null) && left.Equals(right));
        }

        /// <summary>Compares two ids by their names.</summary>
        public static bool operator !=(EdHardwareId left, EdHardwareId right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public bool Equals(EdHardwareId other)
        {
            return !(other is null) && EdDeviceId == other.EdDeviceId && DetectorDeviceId == other.DetectorDeviceId;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as EdHardwareId);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return ((EdDeviceId?.GetHashCode() ?? 0) * 397) ^ (DetectorDeviceId?.GetHashCode() ?? 0);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return EdDeviceId + "/" + DetectorDeviceId;
        }
    }
}
