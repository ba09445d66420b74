namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector
{
    using System;
    using System.Runtime.Serialization;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Configuration;
    /// <summary>
    /// Represents the possible value of properties of a dectector.
    /// </summary>
    [Serializable]
    [DataContract(
        Name = "DetectorConnection",
        Namespace = "http://vendor.example/saturn/common/ed/detector")]
    public class DetectorConnection
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public DetectorConnection()
        {
            // These defaults apply only to instances built here. DataContract deserialization
            // skips this constructor, so members missing from the input keep default(T).
            this.ConnectionMode = ConnectionMode.Auto;
            this.DetectorType = EdDetectorType.None;
            this.PowerEnable = false;
        }

        #endregion

        /// <summary>
        /// Saturn ED detector connection mode.
        /// Auto (AutoDetection) or Manual.
        /// </summary>
        [DataMember]
        public ConnectionMode ConnectionMode { get; set; }

        /// <summary>
        /// Saturn selected ED detector type.
        /// </summary>
        [DataMember]
        public EdDetectorType DetectorType { get; set; }

        /// <summary>
        /// Saturn ED detector power setting.
        /// True to power-on the detector.
        /// </summary>
        [DataMember]
        public bool PowerEnable { get; set; }

        /// <summary>
        /// Determines whether the current instance of the class is equal to the specify object.
        /// </summary>
        /// <param name="obj">The object to compare with this one.</param>
        /// <returns>True if they are equal; false otherwise.</returns>
        public override bool Equals(object obj)
        {
            // Null and objects of other types are never equal. The class is not sealed, so 'as'
            // also admits derived instances, compared on these three members only.
            if (obj == null)
            {
                return false;
            }

            var configuration = obj as DetectorConnection;
            if (configuration == null)
            {
                return false;
            }

            if (this.ConnectionMode != configuration.ConnectionMode)
            {
                return false;
            } 

            if (this.DetectorType != configuration.DetectorType)
            {
                return false;
            }

            if (this.PowerEnable != configuration.PowerEnable)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the hash code for the instance.
        /// </summary>
        /// <returns>The hash code for the instance.</returns>
        public override int GetHashCode()
        {
            // 32 bit FNV-style hash
            const int Fnv0 = unchecked((int)2166136261);
            const int Fnv1 = (int)16777619;

            int hash = Fnv0;
            // Hashes exactly the members Equals compares, so equal instances give equal hashes.
            // Fnv0 needs the unchecked cast because it exceeds int.MaxValue, and the
            // multiplications rely on wraparound.
            hash = (Fnv1 * hash) ^ this.ConnectionMode.GetHashCode();
            hash = (Fnv1 * hash) ^ this.DetectorType.GetHashCode();
            hash = (Fnv1 * hash) ^ this.PowerEnable.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Gets the string representation of the status.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            // Enum values print by name when defined, otherwise as their number.
            return string.Format(
                "Connection mode: {0}, Detector type: {1}, Power enable: {2}",
                this.ConnectionMode,
                this.DetectorType,
                this.PowerEnable);
        }


        /// <summary>
        /// Determines whether the specified DetectorConnection instances are considered equal.
        /// </summary>
        /// <param name="configuration1">First configuration to compare.</param>
        /// <param name="configuration2">Second configuration to compare.</param>
        /// <returns>True if the objects are considered equal; false otherwise.</returns>
       public static bool operator ==(DetectorConnection configuration1, DetectorConnection configuration2)
        {
            // The same reference, including both being null, is equal.
            if (ReferenceEquals(configuration1, configuration2))
            {
                return true;
            }

            // The object casts keep these null tests from calling this operator recursively.
            if (((object)configuration1 == null) || ((object)configuration2 == null))
            {
                return false;
            }

            return configuration1.Equals(configuration2);
        }

        /// <summary>
        /// Determines whether the specified DetectorConnection instances are not considered equal.
        /// </summary>
        /// <param name="configuration1">First configuration to compare.</param>
        /// <param name="configuration2">Second configuration to compare.</param>
        /// <returns>True if the objects are not considered equal; false otherwise.</returns>
        public static bool operator !=(DetectorConnection configuration1, DetectorConnection configuration2)
        {
            // Defined through == so the two operators always agree.
            return !(configuration1 == configuration2);
        }
    }
}
