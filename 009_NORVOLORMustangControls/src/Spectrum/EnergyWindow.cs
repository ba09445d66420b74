using System.Collections.Generic;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    /// <summary>
    /// Immutable collection of properties of an energy window
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("\\{ {lowerEnergy} - {upperEnergy} : {color} \\}")]
    public sealed class EnergyWindow : System.IEquatable<EnergyWindow>
    {
        /// <summary>
        /// Fields are set only in the constructor and no member changes them, which keeps the
        /// window immutable and its hash code stable while it is used as a dictionary key.
        /// </summary>
        private double lowerEnergy;
        private double upperEnergy;
        private Color color;

        /// <summary>
        /// Constructs a energy window from the given properties
        /// </summary>
        /// <param name="lowerEnergy">lower limit of the energy window</param>
        /// <param name="upperEnergy">upper limit of the energy window</param>
        /// <param name="color">color to draw the energy window as</param>
        public EnergyWindow(double lowerEnergy, double upperEnergy, Color color)
        {
            // The bounds are stored as given; nothing here orders them or checks their units.
            this.lowerEnergy = lowerEnergy;
            this.upperEnergy = upperEnergy;
            this.color = color;
        }

        /// <summary>
        /// lower limit of the energy window
        /// </summary>
        public double LowerEnergy
        {
            get
            {
                return this.lowerEnergy;
            }
        }

        /// <summary>
        /// upper limit of the energy window
        /// </summary>
        public double UpperEnergy
        {
            get
            {
                return this.upperEnergy;
            }
        }

        /// <summary>
        /// Color to draw the energy window as
        /// </summary>
        public Color Color
        {
            get
            {
                return this.color;
            }
        }

        /// <summary>
        /// Determines whether the other object is an energy window and has all of the same properties
        /// </summary>
        /// <param name="obj">object to test</param>
        /// <returns>true if this window and the other window are equal, otherwise false</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as EnergyWindow);
        }

        /// <summary>
        /// Determines whether another energy window is equal (has equal properties) to this window
        /// </summary>
        /// <param name="other">other window to test</param>
        /// <returns>true if this window and the other window are equal, otherwise false</returns>
        public bool Equals(EnergyWindow other)
        {
            // The null test goes through the overloaded != operator; the default equality comparer
            // settles null operands itself before calling Equals, so this does not loop back.
            // Energies are compared exactly, so bounds that differ only by rounding make unequal
            // windows.
            return other != null &&
                    LowerEnergy == other.LowerEnergy &&
                    UpperEnergy == other.UpperEnergy &&
                    Color.Equals(other.Color);
        }

        /// <summary>
        /// Gets a hash value for the energy window
        /// </summary>
        /// <returns>hash value</returns>
        public override int GetHashCode()
        {

            // Combines the same three values that Equals compares, so equal windows hash alike.
            // The multiplications are expected to overflow and rely on C#'s default unchecked
            // arithmetic to wrap.
            int hashCode = 390063973;

            hashCode = hashCode * -1521134295 + LowerEnergy.GetHashCode();
            hashCode = hashCode * -1521134295 + UpperEnergy.GetHashCode();
            hashCode = hashCode * -1521134295 + Color.GetHashCode();

            return hashCode;

        }

        /// <summary>
        /// Determines whether the two energy windows are the same, using their properties for comparison
        /// </summary>
        /// <param name="left">left window to test</param>
        /// <param name="right">right window to test</param>
        /// <returns>true if the properties of the two windows are the same, otherwise false</returns>
        public static bool operator ==(EnergyWindow left, EnergyWindow right)
        {
            // The default comparer handles null on either side: two nulls are equal, one null is
            // not.
            return EqualityComparer<EnergyWindow>.Default.Equals(left, right);

        }
        /// <summary>
        /// Determines whether the two energy windows are different, using their properties for comparison
        /// </summary>
        /// <param name="left">left window to test</param>
        /// <param name="right">right window to test</param>
        /// <returns>true if one or more properties of the two windows are different, otherwise false</returns>
        public static bool operator !=(EnergyWindow left, EnergyWindow right)
        {
            return !(left == right);
        }
    }
}
