/*
 * Wraps a single Point as a drift correction offset data contract. Its setter is private and the
 * constructor is the only shown code that sets Offset, so an instance keeps its value and its
 * hash. Equals and the == and != operators compare the offset alone. The hash also mixes in the
 * type's own hash.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.DriftCorrection
{
    [DataContract(
        Name = "DriftCorrectionOffset",
        Namespace = "http://contracts.example/saturn/common/beamcontrol")]
    public class DriftCorrectionOffset
    {
        public DriftCorrectionOffset(Point offset)
        {
            this.Offset = offset;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Objects that are not a DriftCorrectionOffset give null here and compare unequal.
            DriftCorrectionOffset other = obj as DriftCorrectionOffset;
            if (other == null)
                return false;

            return (this.Offset == other.Offset);
        }

        public override int GetHashCode()
        {
            const int BaseHashCode = -2128831035;
            const int FactorHashCode = 16777619;

            int hashCode = BaseHashCode;
            // Seeds the hash with the type's hash before the offset, so the result differs from
            // mixing the Point alone. Unchecked lets the multiplications wrap on overflow.
            unchecked
            {
                // Hash methods accumulate factored hashcodes:
                hashCode = (FactorHashCode * hashCode) ^ typeof(DriftCorrectionOffset).GetHashCode();
                hashCode = (FactorHashCode * hashCode) ^ this.Offset.GetHashCode();
            }

            return hashCode;
        }

        [DataMember]
        public Point Offset
        {
            get;
            private set;
        }

        public override string ToString()
        {
            // Returns only the Point's own text, with no label, unlike the labelled output of
            // BeamOffsetSettings and BeamOffsetState.
            return this.Offset.ToString();
        }

        public static bool operator ==(DriftCorrectionOffset driftCorrectionOffset1, DriftCorrectionOffset driftCorrectionOffset2)
        {
            // Both operands null counts as equal. The object casts below keep the null tests from
            // calling this operator again.
            if (ReferenceEquals(driftCorrectionOffset1, driftCorrectionOffset2))
            {
                return true;
            }

            if ((((object)driftCorrectionOffset1 == null) || ((object)driftCorrectionOffset2 == null)))
            {
                return false;
            }

            return driftCorrectionOffset1.Equals(driftCorrectionOffset2);
        }

        public static bool operator !=(DriftCorrectionOffset driftCorrectionOffset1, DriftCorrectionOffset driftCorrectionOffset2)
        {
            return !(driftCorrectionOffset1 == driftCorrectionOffset2);
        }
    }
}
