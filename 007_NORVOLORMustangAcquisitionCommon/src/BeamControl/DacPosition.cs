using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// Class models a dac position, which consists of X and Y.
    /// </summary>
    [DataContract(Name = "DacPosition", Namespace = "http://scanlab.example/saturn/common/beamcontrol")]
    public class DacPosition
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public DacPosition(uint x, uint y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Two positions are equal when both X and Y match, e.g. (5, 7) equals any other (5, 7)
        /// instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            DacPosition asDacPosition = obj as DacPosition;
            if (asDacPosition == null)
            {
                return false;
            }

            if (X != asDacPosition.X)
            {
                return false;
            }
            if (Y != asDacPosition.Y)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // The hash comes from X and Y, so equal positions hash alike and hashed
            // collections match them by value.
            return unchecked(((int)X * 397) ^ (int)Y);
        }

        public override string ToString()
        {
            // Prints "X, Y" with invariant culture, e.g. "5, 7".
            return String.Format(CultureInfo.InvariantCulture, "{0}, {1}", X, Y);
        }

        /// <summary>
        /// Gets the X (horiztonal) DAC value.
        /// </summary>
        [DataMember]
        public uint X { get; private set; }

        /// <summary>
        /// Gets the Y (vertical) DAC value.
        /// </summary>
        [DataMember]
        public uint Y { get; private set; }
    }

}
