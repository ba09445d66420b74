/*
 * A serializable line entry for an element that holds a name, a value and a height, with each
 * setter calling RaisePropertyChanged only on an actual change. Equality compares all three fields
 * exactly; the == and != operators follow the same rule, and the hash code combines the same three
 * fields.
 */
using System;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Class used for Displaying Lines corresponding to the element on the periodic table
    /// </summary>
    [Serializable]

    public class PeriodicTableLineDetail : NORVOLOR.Mustang.Common.NotificationBase,ILineDetail,IEquatable<PeriodicTableLineDetail>
    {
        #region Constructors
        /// <summary>
        /// Leaves name null and both numbers at 0, so Name must be set before GetHashCode or
        /// ToString results are relied on.
        /// </summary>
        public PeriodicTableLineDetail()
        {
        }

        /// <summary>
        /// Assigns the fields directly, so no change notifications fire during construction.
        /// </summary>
        public PeriodicTableLineDetail( string name, float value, float height )
        {
            this.name = name;
            this.value = value;
            this.height = height;
        }
        #endregion

        #region Accessors
        private string name;
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if( this.name != value )
                {
                    this.name = value;
                    RaisePropertyChanged( "Name" );
                }
            }
        }

        private float value;
        public float Value
        {
            get
            {
                return this.value;
            }

            set
            {
                if( this.value != value )
                {
                    this.value = value;
                    RaisePropertyChanged( "Value" );
                }
            }
        }


        private float height;
        public float Height
        {
            get
            {
                return this.height;
            }

            set
            {
                if( this.height != value )
                {
                    this.height = value;
                    RaisePropertyChanged( "Height" );
                }
            }
        }

        #endregion

        #region Interface Region
        public bool Equals( PeriodicTableLineDetail other )
        {
            return Equals( this, other );
        }

        /// <summary>
        /// Returns false if either side is null. The floats are compared exactly, so values that
        /// differ even in their last bit are unequal.
        /// </summary>
        public static bool Equals( PeriodicTableLineDetail lineDetail1, PeriodicTableLineDetail lineDetail2 )
        {
            if( lineDetail1 == null || lineDetail2 == null )
            {
                return false;
            }
            else
            {
                return ( lineDetail1.Name == lineDetail2.Name
                            && lineDetail1.Value == lineDetail2.Value
                            && lineDetail1.Height == lineDetail2.Height );
            }
        }

        public override bool Equals( object obj )
        {
            if( obj == null )
            {
                return false;
            }

            PeriodicTableLineDetail other = obj as PeriodicTableLineDetail;
            if( other == null )
            {
                return false;
            }

            return Equals( this, other );
        }

        public static bool operator ==( PeriodicTableLineDetail a, PeriodicTableLineDetail b )
        {
            // If both are null, or both are same instance, return true.
            if( ReferenceEquals( a, b ) )
            {
                return true;
            }

            // If one is null, but not both, return false.
            if( ( (object)a == null ) || ( (object)b == null ) )
            {
                return false;
            }

            return a.Equals( b );
        }

        public static bool operator !=( PeriodicTableLineDetail a, PeriodicTableLineDetail b )
        {
            return !( a == b );
        }

        /// <summary>
        /// XOR of the hashes of the three fields that Equals compares. Name must be non-null here,
        /// because GetHashCode is called on it.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode()^Value.GetHashCode()^Height.GetHashCode();
        }

        /// <summary>
        /// Returns only the name, so value and height do not appear when the item is shown as text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        #endregion
    }
}
