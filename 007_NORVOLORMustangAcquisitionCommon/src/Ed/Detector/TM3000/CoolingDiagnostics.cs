using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.TM3000
{
    /// <summary>
    /// Cooling Diagnostics
    /// </summary>
    [Serializable]
    [DataContract(Name = "CoolingDiagnostics", Namespace = "http://analysis.example/saturn/common/ed/detector/tm3000")]
    public class CoolingDiagnostics : IEquatable<CoolingDiagnostics>
    {
        /// <summary>
        /// Construction
        /// </summary>
        public CoolingDiagnostics(short primaryTemperatureStepCount, short secondaryLostControlCount)
        {
            // Deserialization fills the properties through their private setters without running
            // this constructor.
            PrimaryTemperatureStepCount = primaryTemperatureStepCount;
            SecondaryLostControlCount = secondaryLostControlCount;
        }

        /// <summary>
        /// Primary cooling temperature step count
        /// </summary>
        [DataMember]
        public short PrimaryTemperatureStepCount { get; private set; }

        /// <summary>
        /// Secondary cooling lost control count
        /// </summary>
        [DataMember]
        public short SecondaryLostControlCount { get; private set; }

        /// <summary>
        /// Returns the diagnostics in human readable format.
        /// </summary>
        /// <returns>Cooling diagnostics counters</returns>
        public override string ToString()
        {
            return string.Format("Primary temperature step count: {0}, Secondary lost control count: {1}", PrimaryTemperatureStepCount, SecondaryLostControlCount);
        }

        /// <summary>
        /// Converts bytes to CoolingDiagnostics object
        /// </summary>
        /// <param name="data">array of byte to convert</param>
        /// <returns>converted object</returns>
        public static CoolingDiagnostics FromBytes(byte[] data)
        {
            // validation
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Exactly 4 bytes are accepted, so a longer buffer with trailing data is rejected
            // rather than truncated.
            if (data.Length != DataLength)
            {
                throw new ArgumentException("Incorrect data length", "data");
            }

            // result
            return new CoolingDiagnostics(
                BitConverter.ToInt16(data, 0),
                BitConverter.ToInt16(data, 2));
        }

        /// <summary>
        /// Converts CoolingDiagnostics to bytes
        /// </summary>
        /// <returns>array of byte</returns>
        public byte[] GetBytes()
        {
            byte[] result = new byte[DataLength];

            // Each short is written in the machine's byte order, primary at offset 0 and secondary
            // at offset 2; FromBytes reads the same layout back, so a round trip gives an equal
            // object.
            Array.Copy(BitConverter.GetBytes(PrimaryTemperatureStepCount), 0, result, 0, 2);
            Array.Copy(BitConverter.GetBytes(SecondaryLostControlCount), 0, result, 2, 2);

            return result;
        }

        /// <summary>
        /// Length of the byte array
        /// </summary>
        public static int DataLength
        {
            get
            {
                // 2 bytes per counter for 2 counters, giving 4.
                return sizeof(Int16) * 2;       // Int16 * 2
            }
        }

        /// <summary>
        /// Equals test
        /// </summary>
        /// <param name="obj">object instance</param>
        /// <returns><value>true</value> if equal</returns>
        public override bool Equals(object obj)
        {
            // check for null and compare run-time types.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }
            // The cast cannot yield null here because the runtime types already matched.
            return this.Equals(obj as CoolingDiagnostics);
        }

        /// <summary>
        /// Equals test Specialized for CoolingDiagnostics
        /// </summary>
        /// <param name="other">instance to compare with</param>
        /// <returns><value>true</value> if equal</returns>
        public bool Equals(CoolingDiagnostics other)
        {
            // check for null
            if (object.ReferenceEquals(other, null))
            {
                return false;
            }

            // compare the values
            return this.PrimaryTemperatureStepCount == other.PrimaryTemperatureStepCount && this.SecondaryLostControlCount == other.SecondaryLostControlCount;
        }

        /// <summary>
        /// Hash code
        /// </summary>
        /// <returns>hash code</returns>
        public override int GetHashCode()
        {
            // Equal objects always hash alike, but swapped values such as (3, 5) and (5, 3) give
            // the same hash.
            return PrimaryTemperatureStepCount.GetHashCode() ^ SecondaryLostControlCount.GetHashCode();
        }

        /// <summary>
        /// Equality test
        /// </summary>
        /// <param name="a">first instance</param>
        /// <param name="b">second instance</param>
        /// <returns><value>true</value> if equal</returns>
        public static bool operator ==(CoolingDiagnostics a, CoolingDiagnostics b)
        {
            // If both are null, or both are same instance, return true.
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                // Reached when exactly one side is null; the object casts in the check keep it
                // from re-entering this operator.
                return false;
            }

            // compare the contents.
            return a.Equals(b);
        }

        /// <summary>
        /// Not Equality test
        /// </summary>
        /// <param name="a">first instance</param>
        /// <param name="b">second instance</param>
        /// <returns><value>true</value> if different</returns>
        public static bool operator !=(CoolingDiagnostics a, CoolingDiagnostics b)
        {
            // Defined through == so that both operators always agree, including on null operands.
            return !(a == b);
        }
    }
}
