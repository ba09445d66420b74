namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Cooling profile configuration.
    /// PID/Target temperature.
    /// </summary>
    [Serializable]
    [DataContract(
        Name = "TemperatureProfileConfiguration",
        Namespace = "http://vendor.example/saturn/common/operation")]
    public class TemperatureProfileConfiguration : IEquatable<TemperatureProfileConfiguration>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="targetTemperature">Target temperature value.</param>
        /// <param name="p">PID P constant.</param>
        /// <param name="i">PID I constant.</param>
        /// <param name="d">PID D constant.</param>
        public TemperatureProfileConfiguration(float targetTemperature, ushort p, ushort i, ushort d)
        {
            // Values are stored as given with no range check, so any float (including NaN) and any
            // ushort is accepted. DataContract deserialization does not run this constructor; it
            // fills the members through their setters.
            TargetTemperature = targetTemperature;
            P = p;
            I = i;
            D = d;
        }

        /// <summary>
        /// PID D value.
        /// </summary>
        [DataMember]
        public ushort D { get; set; }

        /// <summary>
        /// PID I value.
        /// </summary>
        [DataMember]
        public ushort I { get; set; }

        /// <summary>
        /// PID P value.
        /// </summary>
        [DataMember]
        public ushort P { get; set; }

        /// <summary>
        /// Target temperature.
        /// </summary>
        [DataMember]
        public float TargetTemperature { get; set; }

        /// <summary>
        /// Equals.
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <returns>true if this instance value == value, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            // The 'as' cast yields null both for null and for an unrelated type, so both give
            // false.
            var other = obj as TemperatureProfileConfiguration;
            if (other == null)
            {
                return false;
            }

            if (other.D != D)
            {
                return false;
            }

            if (other.I != I)
            {
                return false;
            }

            if (other.P != P)
            {
                return false;
            }

            // A NaN target never compares equal, so an instance holding NaN is unequal to itself
            // here. The == operator still returns true for the same reference.
            if (other.TargetTemperature != TargetTemperature)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Serializes the profile configuration into a byte array.
        /// </summary>
        /// <returns>The byte array.</returns>
        public byte[] GetBytes()
        {
            // Fixed 10-byte layout: bytes 0-3 target temperature, 4-5 P, 6-7 I, 8-9 D. Changing an
            // offset changes the packed format.
            var bytes = new byte[10];
            Array.Copy(BitConverter.GetBytes(this.TargetTemperature), 0, bytes, 0, 4);
            // BitConverter writes in host byte order, so on a little-endian host P = 0x0102 lands
            // as 0x02 at byte 4 and 0x01 at byte 5.
            Array.Copy(BitConverter.GetBytes(this.P), 0, bytes, 4, 2);
            Array.Copy(BitConverter.GetBytes(this.I), 0, bytes, 6, 2);
            Array.Copy(BitConverter.GetBytes(this.D), 0, bytes, 8, 2);

            return bytes;
        }

        /// <summary>
        /// GetHashCode.
        /// </summary>
        /// <returns>Computed hashcode.</returns>
        public override int GetHashCode()
        {
            // 32 bit FNV-style hash
            const int Fnv0 = unchecked((int)2166136261);
            // Fnv0 exceeds int.MaxValue and needs the unchecked cast, while Fnv1 fits. The
            // multiplications below rely on wraparound and would throw OverflowException in a
            // checked context.
            const int Fnv1 = (int)16777619;

            // Each field is folded in after a multiply, so reordering these lines changes every
            // hash value.
            int hash = Fnv0;
            hash = (Fnv1 * hash) ^ TargetTemperature.GetHashCode();
            hash = (Fnv1 * hash) ^ P.GetHashCode();
            hash = (Fnv1 * hash) ^ D.GetHashCode();
            hash = (Fnv1 * hash) ^ I.GetHashCode();

            return hash;
        }

        /// <summary>
        /// == operator.
        /// </summary>
        /// <param name="temperatureProfileConfiguration1">First configuration.</param>
        /// <param name="temperatureProfileConfiguration2">Second configuration.</param>
        /// <returns>True if the passed in values are "Equal" false otherwise.</returns>
        public static bool operator ==(TemperatureProfileConfiguration temperatureProfileConfiguration1, TemperatureProfileConfiguration temperatureProfileConfiguration2)
        {
            // The same instance, including both arguments being null, counts as equal.
            if (ReferenceEquals(temperatureProfileConfiguration1, temperatureProfileConfiguration2))
            {
                return true;
            }

            // Casting to object makes the null test a reference comparison instead of re-entering
            // this operator.
            if (((object)temperatureProfileConfiguration1 == null) || ((object)temperatureProfileConfiguration2 == null))
            {
                return false;
            }

            return temperatureProfileConfiguration1.Equals(temperatureProfileConfiguration2);
        }

        /// <summary>
        /// != operator.
        /// </summary>
        /// <param name="temperatureProfileConfiguration1">First configuration.</param>
        /// <param name="temperatureProfileConfiguration2">Second configuration.</param>
        /// <returns>True if the passed in values are "!Equal" false otherwise.</returns>
        public static bool operator !=(TemperatureProfileConfiguration temperatureProfileConfiguration1, TemperatureProfileConfiguration temperatureProfileConfiguration2)
        {
            // Defined through == so the two operators cannot disagree.
            return !(temperatureProfileConfiguration1 == temperatureProfileConfiguration2);
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>String representation of TemperatureProfileConfiguration.</returns>
        public override string ToString()
        {
            // No format provider is given, so the temperature prints with the current culture's
            // decimal separator.
            return string.Format("Target temp: {0}, PID: {1}, {2}, {3}", TargetTemperature, P, I, D);
        }

        /// <summary>
        /// Equals.
        /// </summary>
        /// <param name="other">Object to compare.</param>
        /// <returns>True if equal.</returns>
        public bool Equals(TemperatureProfileConfiguration other)
        {
            // ReferenceEquals keeps the null test off the overloaded == operator.
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            return TargetTemperature == other.TargetTemperature
                   && P == other.P
                   && I == other.I
                   && D == other.D;
        }
    }
}
