/*
 * Reports a beam offset together with a notification reason and a pixel index. It derives from
 * EventArgs, so it can be passed as event data, and it is also a data contract. All three
 * properties have public setters. Equals, == and != compare the three values, and GetHashCode
 * mixes the same three, so equal instances hash alike.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.DriftCorrection
{
    [DataContract(
       Name = "BeamOffsetState",
       Namespace = "http://contracts.example/saturn/common/beamcontrol")]
    public class BeamOffsetState : EventArgs
    {
        [DataMember]
        public Point Offset
        {
            get;
            set;
        }

        [DataMember]
        public BeamOffsetNotificationReason Reason
        {
            get;
            set;
        }

        [DataMember]
        public int PixelIndex
        {
            get;
            set;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // The as-cast yields null for objects of any other type, which then compare unequal.
            BeamOffsetState other = obj as BeamOffsetState;
            if (other == null)
                return false;

            return ((this.Offset == other.Offset) &&
                    (this.Reason == other.Reason) &&
                    (this.PixelIndex == other.PixelIndex));
        }

        public static bool operator ==(BeamOffsetState beamOffsetState1, BeamOffsetState beamOffsetState2)
        {
            // The same instance, including both operands null, is equal. The object casts below
            // keep the null tests from recursing into this operator.
            if (ReferenceEquals(beamOffsetState1, beamOffsetState2))
            {
                return true;
            }

            if ((((object)beamOffsetState1 == null) || ((object)beamOffsetState2 == null)))
            {
                return false;
            }

            return beamOffsetState1.Equals(beamOffsetState2);
        }

        public static bool operator !=(BeamOffsetState beamOffsetState1, BeamOffsetState beamOffsetState2)
        {
            return !(beamOffsetState1 == beamOffsetState2);
        }

        public override int GetHashCode()
        {
            const int BaseHashCode = -2128831035;
            const int FactorHashCode = 16777619;

            int hashCode = BaseHashCode;
            // The hash follows the current values of the settable properties, so an instance must
            // not be changed while it is a key in a hash-based collection. Unchecked lets each
            // multiply wrap on overflow.
            unchecked
            {
                // Hash methods accumulate factored hashcodes:
                hashCode = (FactorHashCode * hashCode) ^ this.Offset.GetHashCode();
                hashCode = (FactorHashCode * hashCode) ^ this.PixelIndex.GetHashCode();
                hashCode = (FactorHashCode * hashCode) ^ this.Reason.GetHashCode();
            }

            return hashCode;
        }

        public override string ToString()
        {
            return $"Offset:{Offset}, Reason:{Reason}, PixelIndex:{PixelIndex}";
        }
    }
}
