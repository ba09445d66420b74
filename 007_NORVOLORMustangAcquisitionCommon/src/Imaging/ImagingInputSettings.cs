/*
 * Holds the attenuation and offset voltage requested for an imaging input. It can be serialized
 * both through its data contract and through [Serializable]. Equality is value-based: the typed
 * Equals compares the attenuation exactly and the offset voltage within a fixed tolerance. The
 * object override, == and != all route to that typed Equals, so they agree with each other.
 */
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
    [Serializable]
    [DataContract(Name = "ImagingInputSettings", Namespace = NORVOLORNamespaces.Imaging)]
    public class ImagingInputSettings : IEquatable<ImagingInputSettings>
    {
        #region Constructors

        public ImagingInputSettings(ImagingAttenuation imagingAttenuation, double offsetVoltage)
        {
            ImagingAttenuation = imagingAttenuation;
            OffsetVoltage = offsetVoltage;
        }

        #endregion
        #region Properties

        [DataMember]
        public ImagingAttenuation ImagingAttenuation { get; set; }


        [DataMember]
        public double OffsetVoltage { get; set; }

        #endregion
        #region Methods

        public override string ToString()
        {
            // Shows the offset with three decimals, the same resolution as the 0.001 tolerance
            // used in Equals.
            return string.Format("Attenuation: {0}, Offset voltage: {1:F3}", ImagingAttenuation, OffsetVoltage);
        }

        #region IEquatable<ImagingInputSettings> Members

        /// <summary>
        /// Demands the exact same runtime type, so an instance of a derived type never equals a
        /// base-type instance here.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            // Return true if the fields match:
            return Equals((ImagingInputSettings)obj);
        }

        public bool Equals(ImagingInputSettings other)
        {
            // If parameter is null return false.
            if ((object) other == null)
            {
                return false;
            }

            // Return true if the fields match:

            const double offsetTolerance = 0.001;

            if (ImagingAttenuation != other.ImagingAttenuation)
            {
                return false;
            }

            // Offsets that differ by no more than 0.001 count as equal; for example, 1.0000 and
            // 1.0005 compare equal, while 1.0000 and 1.0020 do not.
            if (Math.Abs(OffsetVoltage - other.OffsetVoltage) > offsetTolerance)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return ImagingAttenuation.GetHashCode() ^ this.OffsetVoltage.GetHashCode();
        }

        #endregion

        /// <summary>
        /// ReferenceEquals handles both-null and same-instance. The null check after it keeps
        /// a.Equals from being called on a null reference and handles the case where only b is
        /// null.
        /// </summary>
        public static bool operator ==(ImagingInputSettings a, ImagingInputSettings b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object) a == null) || ((object) b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.Equals(b);
        }

        public static bool operator !=(ImagingInputSettings a, ImagingInputSettings b)
        {
            return !(a == b);
        }

        #endregion
    }
}
