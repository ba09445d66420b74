/*
 * Holds a beam offset together with a velocity and a resolution, serialized under the contract
 * name BeamControlSettings. None and CreateStaticOffset give instances whose velocity and
 * resolution are zero. None returns one shared object, while CreateStaticOffset builds a new one
 * carrying the given offset. Equals, the == and != operators and the hash all go by the three
 * values, so two separate instances holding the same values compare equal.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.DriftCorrection
{
    [DataContract(
        Name = "BeamControlSettings",
        Namespace = "http://contracts.example/saturn/common/beamcontrol")]
    public class BeamOffsetSettings
    {
        /// <summary>
        /// Created once and handed out by None. Because the properties have public setters, a
        /// change made through None is seen by every later caller.
        /// </summary>
        private static BeamOffsetSettings none = new BeamOffsetSettings
        {
            Offset = new Point(0,0),
            Velocity = new Vector(0,0),
            Resolution = new Point(0,0)
        };

        public static BeamOffsetSettings None
        {
            get
            {
                return BeamOffsetSettings.none;
            }
        }

        /// <summary>
        /// Zero velocity keeps PredictiveDriftEnabled false for the result.
        /// </summary>
        public static BeamOffsetSettings CreateStaticOffset(Point offset)
        {
            return new BeamOffsetSettings
            {
                Offset = offset,
                Velocity = new Vector(0,0),
                Resolution = new Point(0,0)
            };
        }
        
        [DataMember]
        public Point Offset { get; set; }
                
        [DataMember]
        public Vector Velocity { get; set; }
                
        [DataMember]
        public Point Resolution { get; set; }
        /// <summary>
        /// True when either velocity component is non-zero. For example, Velocity (0, 0.5) gives
        /// true and (0, 0) gives false.
        /// </summary>
        public bool PredictiveDriftEnabled => 0 != Velocity.X || 0 != Velocity.Y;
        public override bool Equals(object obj)
        {
            var candidate = obj as BeamOffsetSettings;
            if (candidate == null)
            {
                return false;
            }
            
            return candidate.Offset == this.Offset &&
                   candidate.Velocity == this.Velocity &&
                   candidate.Resolution == this.Resolution;
        }
        
        public static bool operator ==(BeamOffsetSettings c1, BeamOffsetSettings c2)
        {
            // Also covers both operands being null, which counts as equal.
            if (ReferenceEquals(c1, c2))
            {
                return true;
            }

            // Casting to object keeps these null tests from calling this operator again.
            if (((object)c1 == null) || ((object)c2 == null))
            {
                return false;
            }

            return c1.Equals(c2);
        }
        
        public static bool operator !=(BeamOffsetSettings c1, BeamOffsetSettings c2)
        {
            return !(c1 == c2);
        }
        
        public override int GetHashCode()
        {
            const int BaseHashCode = -2128831035;
            const int FactorHashCode = 16777619;

            int hashCode = BaseHashCode;
            // Each step multiplies the running hash by the factor and XORs in one property's hash.
            // Unchecked lets the product wrap on overflow even in a checked build.
            unchecked
            {
                // Hash methods accumulate factored hashcodes:
                hashCode = (FactorHashCode * hashCode) ^ this.Offset.GetHashCode();
                hashCode = (FactorHashCode * hashCode) ^ this.Velocity.GetHashCode();
                hashCode = (FactorHashCode * hashCode) ^ this.Resolution.GetHashCode();
            }

            return hashCode;
        }

        public override string ToString()
        {
            return $"Offset:{Offset}, Velocity:{Velocity}, Resolution:{Resolution}";
        }
    }
}
