using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.RegionOfInterest
{
    /// <summary>
    /// Class representing a chord within a 2D raster
    /// </summary>
    [DataContract(Namespace = "http://labvendor.example/acquisition/common")]
    [DebuggerDisplay("\\{ X = {X}, Y = {Y}, Length = {Length} \\}")]
    public class Chord : IEquatable<Chord>
    {
        private int length;

        /// <summary>
        /// Construct a chord
        /// </summary>
        /// <param name="x">The X coordinate of the start of the chord</param>
        /// <param name="y">The Y coordinate of the chord</param>
        /// <param name="length">The length of the chord in pixels</param>
        public Chord(int x, int y, int length)
        {
            X = x;
            Y = y;
            Length = length;
        }

        /// <summary>
        /// Gets or sets an integer representing the X coordinate of the start of this chord
        /// </summary>
        [DataMember]
        public int X { get; set; }

        /// <summary>
        /// Gets or sets an integer representing the Y coordinate of this chord
        /// </summary>
        [DataMember]
        public int Y { get; set; }

        /// <summary>
        /// Gets or sets an integer representing the length (in pixels) of this chord
        /// </summary>
        [DataMember]
        public int Length
        {
            get
            {
                return length;
            }

            set
            {
                // The constructor also goes through this setter, so a zero or negative length
                // throws at construction.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Length must be positive");
                }

                length = value;
            }
        }

        /// <summary>
        /// Returns a string representing this chord
        /// </summary>
        /// <returns>A string represenigng this chord</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "X={0}, Y={1}, Length={2}", X, Y, Length);
        }
        #region Overrides Object

        /// <summary>
        /// Determines whether this instance and a specified object have the same
        /// value.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if this chord has the same value as <paramref name="obj"/>. Otherwise <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The exact runtime type must match, so a derived chord never equals a base chord.
            if ((obj == null) || (GetType() != obj.GetType()))
            {
                return false;
            }

            return Equals(obj as Chord);
        }
        #endregion

        #region IEquatable<Chord> Members

        /// <summary>
        /// Determines whether this instance and a specified chord have the same
        /// value.
        /// </summary>
        /// <param name="other">A chord to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if this chord has the same value as <paramref name="other"/>. Otherwise <c>false</c>.
        /// </returns>
        public bool Equals(Chord? other)
        {
            if (other is null)
                return false;
            else
                return X == other.X && Y == other.Y && Length == other.Length;
        }

        /// <summary>
        /// Produces the hash code for this chord.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // XOR ignores order, so chords with swapped values hash the same, for example (1,2,3)
            // and (2,1,3). Equality is still exact.
            return X.GetHashCode() ^ Y.GetHashCode() ^ Length.GetHashCode();
        }

        /// <summary>
        /// Determines whether two chords have the same value. 
        /// </summary>
        /// <param name="a">Chord a</param>
        /// <param name="b">Chord b</param>
        /// <returns>
        /// <c>true</c> if chord <paramref name="a"/> has the same value as <paramref name="b"/>. Otherwise <c>false</c>
        /// </returns>
        public static bool operator ==(Chord a, Chord b)
        {
            // If both are the same reference then they are equal
            if (ReferenceEquals(a, b))
                return true;

            // If one is null but not both, return false.
            if (a is null || b is null)
                return false;

            // The reference and null checks above keep this safe when one side is null.
            return a.Equals(b);
        }

        /// <summary>
        /// Determines whether two chords have different values. 
        /// </summary>
        /// <param name="a">Chord a</param>
        /// <param name="b">Chord b</param>
        /// <returns>
        /// <c>true</c> if chord <paramref name="a"/> has a different value to<paramref name="b"/>. Otherwise <c>false</c>
        /// </returns>
        public static bool operator !=(Chord a, Chord b)
        {
            return !(a == b);
        }

        #endregion
    }
}
