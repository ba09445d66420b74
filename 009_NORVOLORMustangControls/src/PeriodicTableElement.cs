/*
 * A data item for one chemical element in the table. It holds name, symbol, atomic number, weight,
 * density, enabled and selected flags, a colour and a collection of line details, and each setter
 * calls RaisePropertyChanged only when its value actually changes. The two parameterized
 * constructors build AutoID from the symbol and call SetRowColumn, which maps the atomic number to
 * a zero-based grid row and column and a colour band string. BrushKey and ColourKey are rebuilt
 * from that band on every read. Equality and hashing use only AtomicNumber and Symbol.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using NORVOLOR.Mustang.Common;
using System;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls
{
    public class PeriodicTableElement : NotificationBase, IEquatable<PeriodicTableElement>,IElement
    {
        /// <summary>
        /// Both other constructors chain here, so LineDetails is non-null after construction, and
        /// every element starts enabled and unselected.
        /// </summary>
        public PeriodicTableElement()
        {
            this.lineDetails = new ObservableCollection<ILineDetail>();
            this.isEnabled = true;
        }

        /// <summary>
        /// Writes the fields directly rather than through the setters, so no change notifications
        /// fire during construction. Only the two parameterized constructors call SetRowColumn; the
        /// parameterless one leaves Row and Column at 0 and ColourBand null.
        /// </summary>
        public PeriodicTableElement( string name, string symbol, int atomicNumber, float atomicWeight, float density )
            : this()
        {
            this.name = name;
            this.symbol = symbol;
            this.atomicNumber = atomicNumber;
            this.atomicWeight = atomicWeight;
            this.density = density;
            // AutoID depends only on the symbol: symbol "Fe" gives "Element_Fe", and a null symbol
            // gives just "Element_".
            this.autoID = "Element_" + symbol;
            SetRowColumn();
        }

        /// <summary>
        /// Same as the longer constructor, but AtomicWeight and Density stay at 0.
        /// </summary>
        public PeriodicTableElement( int atomicNumber, string name, string symbol)
            : this()
        {
            this.name = name;
            this.symbol = symbol;
            this.atomicNumber = atomicNumber;
            this.autoID = "Element_" + symbol;
            SetRowColumn();
        }

        /// <summary>
        /// Typed comparison for IEquatable. It delegates to the static overload so that every
        /// equality path uses one rule.
        /// </summary>
        public bool Equals( PeriodicTableElement other )
        {
            return Equals( this, other );
        }

        /// <summary>
        /// Returns false if either side is null, even when both are null; only the == operator
        /// treats two nulls as equal. The null tests here go through the overloaded == operator,
        /// which casts to object before comparing, so they do not loop back into this method.
        /// </summary>
        public static bool Equals( PeriodicTableElement element1, PeriodicTableElement element2 )
        {
            if( element1 == null || element2 == null )
            {
                return false;
            }
            else
            {
                return ( element1.AtomicNumber == element2.AtomicNumber
                            && element1.Symbol == element2.Symbol );
            }
        }

        /// <summary>
        /// Any object that is not a PeriodicTableElement, including null, compares unequal.
        /// </summary>
        public override bool Equals( object obj )
        {
            if( obj == null )
            {
                return false;
            }

            PeriodicTableElement other = obj as PeriodicTableElement;
            if( other == null )
            {
                return false;
            }

            return Equals( this, other );
        }

        /// <summary>
        /// The reference and null checks come first, so a.Equals(b) below is only reached with two
        /// distinct, non-null instances.
        /// </summary>
        public static bool operator ==( PeriodicTableElement a, PeriodicTableElement b )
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

        public static bool operator !=( PeriodicTableElement a, PeriodicTableElement b )
        {
            return !( a == b );
        }

        /// <summary>
        /// Agrees with Equals because both use only AtomicNumber and Symbol. Symbol must be
        /// non-null when this runs, because GetHashCode is called on it. Changing either property
        /// while the element is in a hash-based collection changes its bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return AtomicNumber.GetHashCode() ^ Symbol.GetHashCode();
        }

        /// <summary>
        /// Returns the symbol alone, so a text display of the element shows, for example, "Fe".
        /// </summary>
        public override string ToString()
        {
            return Symbol;
        }
        #region Accessors

        private string name;
        /// <summary>
        /// Name plays no part in equality or hashing, so two elements that differ only by name are
        /// equal.
        /// </summary>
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

        private string brushKey;
        public string BrushKey
        {
            get
            {
                // Rebuilt from colourBand on every read, so a value passed to the setter is
                // replaced at the next get. Band "3" yields "PeriodicTableBrush3", and a null band
                // yields "PeriodicTableBrush".
                brushKey = "PeriodicTableBrush" + this.colourBand;
                return brushKey;
            }
            set
            {
                if( this.brushKey != value )
                {
                    this.brushKey = value;
                    RaisePropertyChanged( "BrushKey" );
                }
            }
        }

        private string colourKey;
        public string ColourKey
        {
            get
            {
                // Built the same way as BrushKey: band "9" yields "PeriodicTableColour9". A value
                // passed to the setter does not survive the next read.
                colourKey = "PeriodicTableColour" + this.colourBand;
                return colourKey;
            }
            set
            {
                if( this.colourKey != value )
                {
                    this.colourKey = value;
                    RaisePropertyChanged( "ColourKey" );
                }
            }
        }

        private string colourBand;
        public string ColourBand
        {
            get
            {
                return this.colourBand;
            }
            // Setting the band raises only the ColourBand notification; BrushKey and ColourKey
            // pick up the new band the next time they are read.
            set
            {
                if( this.colourBand != value )
                {
                    this.colourBand = value;
                    RaisePropertyChanged( "ColourBand" );
                }
            }
        }

        /// <summary>
        /// Set to true by the parameterless constructor, so elements start enabled, while
        /// isSelected keeps its default of false.
        /// </summary>
        private bool isEnabled;
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                if( this.isEnabled != value )
                {
                    this.isEnabled = value;
                    RaisePropertyChanged( "IsEnabled" );
                }
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if( this.isSelected != value )
                {
                    this.isSelected = value;
                    RaisePropertyChanged( "IsSelected" );
                }
            }
        }

        private int row;
        /// <summary>
        /// Row and Column are zero-based grid positions filled in by SetRowColumn. Setting them
        /// later changes neither the colour band nor AtomicNumber.
        /// </summary>
        public int Row
        {
            get
            {
                return this.row;
            }
            set
            {
                if( this.row != value )
                {
                    this.row = value;
                    RaisePropertyChanged( "Row" );
                }
            }
        }

        private int column;
        public int Column
        {
            get
            {
                return this.column;
            }
            set
            {
                if( this.column != value )
                {
                    this.column = value;
                    RaisePropertyChanged( "Column" );
                }
            }
        }

        private int atomicNumber;
        /// <summary>
        /// Changing AtomicNumber after construction does not re-run SetRowColumn, so Row, Column
        /// and ColourBand keep their constructor values. It does change the element's equality and
        /// hash code.
        /// </summary>
        public int AtomicNumber
        {
            get
            {
                return this.atomicNumber;
            }
            set
            {
                if( this.atomicNumber != value )
                {
                    this.atomicNumber = value;
                    RaisePropertyChanged( "AtomicNumber" );
                }
            }
        }

        private float atomicWeight;
        public float AtomicWeight
        {
            get
            {
                return this.atomicWeight;
            }
            set
            {
                // The float comparison is exact, so any difference in value, however small, counts
                // as a change and raises a notification.
                if( this.atomicWeight != value )
                {
                    this.atomicWeight = value;
                    RaisePropertyChanged( "AtomicWeight" );
                }
            }
        }

        private float density;
        public float Density
        {
            get
            {
                return this.density;
            }
            set
            {
                if( this.density != value )
                {
                    this.density = value;
                    RaisePropertyChanged( "Density" );
                }
            }
        }

        private string symbol;
        /// <summary>
        /// Symbol takes part in equality and hashing, but it seeds AutoID only at construction;
        /// later changes leave AutoID as it was.
        /// </summary>
        public string Symbol
        {
            get
            {
                return this.symbol;
            }
            set
            {
                if( this.symbol != value )
                {
                    this.symbol = value;
                    RaisePropertyChanged( "Symbol" );
                }
            }
        }

        private ObservableCollection<ILineDetail> lineDetails;
        /// <summary>
        /// The setter replaces the whole collection. HasLines and DisplayLines read whichever
        /// collection is current, and both expect it to be non-null.
        /// </summary>
        public ObservableCollection<ILineDetail> LineDetails
        {
            get
            {
                return this.lineDetails;
            }
            set
            {
                if( this.lineDetails != value )
                {
                    this.lineDetails = value;
                    RaisePropertyChanged( "LineDetails" );
                }
            }
        }

        /// <summary>
        /// Computed on each read from the current collection. It raises no notification of its own
        /// when lines are added or removed.
        /// </summary>
        public bool HasLines
        {
            get
            {
                if( LineDetails.Count > 0 )
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Joins each line as Name=Value with ", " between entries, formatted with the current
        /// culture. Two lines named A and B with values 1.5 and 2 give "A=1.5, B=2", and an empty
        /// collection gives an empty string.
        /// </summary>
        public string DisplayLines
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder();

                foreach( ILineDetail ld in this.lineDetails )
                {
                    stringBuilder.Append( string.Format( CultureInfo.CurrentCulture, "{0}={1}, ", ld.Name, ld.Value ) );
                }
                // Every entry ends with ", ", so a non-empty builder always has those two
                // characters at its end, and removing them drops only the trailing separator.
                if( stringBuilder.Length > 0 )
                {
                    stringBuilder.Remove( stringBuilder.Length - 2, 2 );
                }

                return stringBuilder.ToString();
            }
        }

        private Color elementColour;
        public Color ElementColour
        {
            get
            {
                return elementColour;
            }
            set
            {
                // Color is a value type, so this test compares channel values rather than
                // references.
                if( elementColour == value )
                {
                    return;
                }

                elementColour = value;
                RaisePropertyChanged( "ElementColour" );
            }
        }

        #endregion

        /// <summary>
        /// Writes row, column and colourBand straight into the fields, so no notifications fire;
        /// the constructors call it. The grid is 18 columns wide (0 to 17), and rows 0 to 6 hold
        /// the main body. Numbers 58 to 71 go to row 7 and 90 to 103 to row 8, each spanning
        /// columns 3 to 16, while 57 and 89 stay at column 2 of rows 5 and 6.
        /// </summary>
        private void SetRowColumn()
        {
            // Cases are grouped by grid row rather than in numeric order; for example, 57 and 89
            // come before 58 to 71.
            switch( this.atomicNumber )
            {
                // Element 1 is the only case that gets band "0".
                case 1:
                    this.row = 0;
                    this.column = 0;
                    this.colourBand = "0";					//Unknown!
                    break;

                case 2:
                    this.row = 0;
                    this.column = 17;
                    this.colourBand = "8";					//Noble Gas
                    break;

                case 3:
                    this.row = 1;
                    this.column = 0;
                    this.colourBand = "1";					//Group 1
                    break;

                case 4:
                    this.row = 1;
                    this.column = 1;
                    this.colourBand = "2";					//Group 2
                    break;

                case 5:
                    this.row = 1;
                    this.column = 12;
                    this.colourBand = "4";					//Group 4
                    break;

                case 6:
                    this.row = 1;
                    this.column = 13;
                    this.colourBand = "5";					//Group 5
                    break;

                case 7:
                    this.row = 1;
                    this.column = 14;
                    this.colourBand = "6";					//Group 6
                    break;

                case 8:
                    this.row = 1;
                    this.column = 15;
                    this.colourBand = "7";					//Group 7
                    break;

                case 9:
                    this.row = 1;
                    this.column = 16;
                    this.colourBand = "1";					//Group 1
                    break;

                case 10:
                    this.row = 1;
                    this.column = 17;
                    this.colourBand = "8";					//Noble Gas
                    break;

                case 11:
                    this.row = 2;
                    this.column = 0;
                    this.colourBand = "1";					//Group 1
                    break;

                case 12:
                    this.row = 2;
                    this.column = 1;
                    this.colourBand = "2";					//Group 2
                    break;

                case 13:
                    this.row = 2;
                    this.column = 12;
                    this.colourBand = "4";					//Group 4
                    break;

                case 14:
                    this.row = 2;
                    this.column = 13;
                    this.colourBand = "5";					//Group 5
                    break;

                case 15:
                    this.row = 2;
                    this.column = 14;
                    this.colourBand = "6";					//Group 6
                    break;

                case 16:
                    this.row = 2;
                    this.column = 15;
                    this.colourBand = "7";					//Group 7
                    break;

                case 17:
                    this.row = 2;
                    this.column = 16;
                    this.colourBand = "1";					//Group 1
                    break;

                case 18:
                    this.row = 2;
                    this.column = 17;
                    this.colourBand = "8";					//Noble Gas
                    break;

                case 19:
                    this.row = 3;
                    this.column = 0;
                    this.colourBand = "1";					//Group 1
                    break;

                case 20:
                    this.row = 3;
                    this.column = 1;
                    this.colourBand = "2";					//Group 2
                    break;

                // Numbers 21 to 30 and 39 to 48 fill columns 2 to 11 of rows 3 and 4 with band
                // "3". For example, 26 lands at row 3, column 7 and gets BrushKey
                // "PeriodicTableBrush3".
                case 21:
                    this.row = 3;
                    this.column = 2;
                    this.colourBand = "3";
                    break;

                case 22:
                    this.row = 3;
                    this.column = 3;
                    this.colourBand = "3";
                    break;

                case 23:
                    this.row = 3;
                    this.column = 4;
                    this.colourBand = "3";
                    break;

                case 24:
                    this.row = 3;
                    this.column = 5;
                    this.colourBand = "3";
                    break;

                case 25:
                    this.row = 3;
                    this.column = 6;
                    this.colourBand = "3";
                    break;

                case 26:
                    this.row = 3;
                    this.column = 7;
                    this.colourBand = "3";
                    break;

                case 27:
                    this.row = 3;
                    this.column = 8;
                    this.colourBand = "3";
                    break;

                case 28:
                    this.row = 3;
                    this.column = 9;
                    this.colourBand = "3";
                    break;

                case 29:
                    this.row = 3;
                    this.column = 10;
                    this.colourBand = "3";
                    break;

                case 30:
                    this.row = 3;
                    this.column = 11;
                    this.colourBand = "3";
                    break;

                case 31:
                    this.row = 3;
                    this.column = 12;
                    this.colourBand = "4";					//Group 4
                    break;

                case 32:
                    this.row = 3;
                    this.column = 13;
                    this.colourBand = "5";					//Group 5
                    break;

                case 33:
                    this.row = 3;
                    this.column = 14;
                    this.colourBand = "6";					//Group 6
                    break;

                case 34:
                    this.row = 3;
                    this.column = 15;
                    this.colourBand = "7";					//Group 7
                    break;

                case 35:
                    this.row = 3;
                    this.column = 16;
                    this.colourBand = "1";					//Group 1
                    break;

                case 36:
                    this.row = 3;
                    this.column = 17;
                    this.colourBand = "8";					//Noble Gas
                    break;

                case 37:
                    this.row = 4;
                    this.column = 0;
                    this.colourBand = "1";					//Group 1
                    break;

                case 38:
                    this.row = 4;
                    this.column = 1;
                    this.colourBand = "2";					//Group 2
                    break;

                case 39:
                    this.row = 4;
                    this.column = 2;
                    this.colourBand = "3";
                    break;

                case 40:
                    this.row = 4;
                    this.column = 3;
                    this.colourBand = "3";
                    break;

                case 41:
                    this.row = 4;
                    this.column = 4;
                    this.colourBand = "3";
                    break;

                case 42:
                    this.row = 4;
                    this.column = 5;
                    this.colourBand = "3";
                    break;

                case 43:
                    this.row = 4;
                    this.column = 6;
                    this.colourBand = "3";
                    break;

                case 44:
                    this.row = 4;
                    this.column = 7;
                    this.colourBand = "3";
                    break;

                case 45:
                    this.row = 4;
                    this.column = 8;
                    this.colourBand = "3";
                    break;

                case 46:
                    this.row = 4;
                    this.column = 9;
                    this.colourBand = "3";
                    break;

                case 47:
                    this.row = 4;
                    this.column = 10;
                    this.colourBand = "3";
                    break;

                case 48:
                    this.row = 4;
                    this.column = 11;
                    this.colourBand = "3";
                    break;

                case 49:
                    this.row = 4;
                    this.column = 12;
                    this.colourBand = "4";					//Group 4
                    break;

                case 50:
                    this.row = 4;
                    this.column = 13;
                    this.colourBand = "5";					//Group 5
                    break;

                case 51:
                    this.row = 4;
                    this.column = 14;
                    this.colourBand = "6";					//Group 6
                    break;

                case 52:
                    this.row = 4;
                    this.column = 15;
                    this.colourBand = "7";					//Group 7
                    break;

                case 53:
                    this.row = 4;
                    this.column = 16;
                    this.colourBand = "1";					//Group 1
                    break;

                case 54:
                    this.row = 4;
                    this.column = 17;
                    this.colourBand = "8";					//Noble Gas
                    break;

                case 55:
                    this.row = 5;
                    this.column = 0;
                    this.colourBand = "1";					//Group 1
                    break;

                case 56:
                    this.row = 5;
                    this.column = 1;
                    this.colourBand = "2";					//Group 2
                    break;

                // 57 stays in the main body at column 2 with band "9", the band it shares with 58
                // to 71 in row 7. Row 5 then resumes with 72 at column 3.
                case 57:
                    this.row = 5;
                    this.column = 2;
                    this.colourBand = "9";					//Lanthanide
                    break;

                case 72:
                    this.row = 5;
                    this.column = 3;
                    this.colourBand = "3";
                    break;

                case 73:
                    this.row = 5;
                    this.column = 4;
                    this.colourBand = "3";
                    break;

                case 74:
                    this.row = 5;
                    this.column = 5;
                    this.colourBand = "3";
                    break;

                case 75:
                    this.row = 5;
                    this.column = 6;
                    this.colourBand = "3";
                    break;

                case 76:
                    this.row = 5;
                    this.column = 7;
                    this.colourBand = "3";
                    break;

                case 77:
                    this.row = 5;
                    this.column = 8;
                    this.colourBand = "3";
                    break;

                case 78:
                    this.row = 5;
                    this.column = 9;
                    this.colourBand = "3";
                    break;

                case 79:
                    this.row = 5;
                    this.column = 10;
                    this.colourBand = "3";
                    break;

                case 80:
                    this.row = 5;
                    this.column = 11;
                    this.colourBand = "3";
                    break;

                case 81:
                    this.row = 5;
                    this.column = 12;
                    this.colourBand = "4";					//Group 4
                    break;

                case 82:
                    this.row = 5;
                    this.column = 13;
                    this.colourBand = "5";					//Group 5
                    break;

                case 83:
                    this.row = 5;
                    this.column = 14;
                    this.colourBand = "6";					//Group 6
                    break;

                case 84:
                    this.row = 5;
                    this.column = 15;
                    this.colourBand = "7";					//Group 7
                    break;

                case 85:
                    this.row = 5;
                    this.column = 16;
                    this.colourBand = "1";					//Group 1
                    break;

                case 86:
                    this.row = 5;
                    this.column = 17;
                    this.colourBand = "8";					//Noble Gas
                    break;

                case 87:
                    this.row = 6;
                    this.column = 0;
                    this.colourBand = "1";					//Group 1
                    break;

                case 88:
                    this.row = 6;
                    this.column = 1;
                    this.colourBand = "2";					//Group 2
                    break;

                // 89 likewise takes band "10", shared with 90 to 103 in row 8, and nothing follows
                // it in row 6.
                case 89:
                    this.row = 6;
                    this.column = 2;
                    this.colourBand = "10";					//Actinide
                    break;

                // 58 to 71 run across row 7 starting at column 3; for example, 64 is at row 7,
                // column 9.
                case 58:
                    this.row = 7;
                    this.column = 3;
                    this.colourBand = "9";
                    break;

                case 59:
                    this.row = 7;
                    this.column = 4;
                    this.colourBand = "9";
                    break;

                case 60:
                    this.row = 7;
                    this.column = 5;
                    this.colourBand = "9";
                    break;

                case 61:
                    this.row = 7;
                    this.column = 6;
                    this.colourBand = "9";
                    break;

                case 62:
                    this.row = 7;
                    this.column = 7;
                    this.colourBand = "9";
                    break;

                case 63:
                    this.row = 7;
                    this.column = 8;
                    this.colourBand = "9";
                    break;

                case 64:
                    this.row = 7;
                    this.column = 9;
                    this.colourBand = "9";
                    break;

                case 65:
                    this.row = 7;
                    this.column = 10;
                    this.colourBand = "9";
                    break;

                case 66:
                    this.row = 7;
                    this.column = 11;
                    this.colourBand = "9";
                    break;

                case 67:
                    this.row = 7;
                    this.column = 12;
                    this.colourBand = "9";
                    break;

                case 68:
                    this.row = 7;
                    this.column = 13;
                    this.colourBand = "9";
                    break;

                case 69:
                    this.row = 7;
                    this.column = 14;
                    this.colourBand = "9";
                    break;

                case 70:
                    this.row = 7;
                    this.column = 15;
                    this.colourBand = "9";
                    break;

                case 71:
                    this.row = 7;
                    this.column = 16;
                    this.colourBand = "9";
                    break;

                // 90 to 103 fill row 8 the same way; for example, 96 is at row 8, column 9.
                case 90:
                    this.row = 8;
                    this.column = 3;
                    this.colourBand = "10";
                    break;

                case 91:
                    this.row = 8;
                    this.column = 4;
                    this.colourBand = "10";
                    break;

                case 92:
                    this.row = 8;
                    this.column = 5;
                    this.colourBand = "10";
                    break;

                case 93:
                    this.row = 8;
                    this.column = 6;
                    this.colourBand = "10";
                    break;

                case 94:
                    this.row = 8;
                    this.column = 7;
                    this.colourBand = "10";
                    break;

                case 95:
                    this.row = 8;
                    this.column = 8;
                    this.colourBand = "10";
                    break;

                case 96:
                    this.row = 8;
                    this.column = 9;
                    this.colourBand = "10";
                    break;

                case 97:
                    this.row = 8;
                    this.column = 10;
                    this.colourBand = "10";
                    break;

                case 98:
                    this.row = 8;
                    this.column = 11;
                    this.colourBand = "10";
                    break;

                case 99:
                    this.row = 8;
                    this.column = 12;
                    this.colourBand = "10";
                    break;

                case 100:
                    this.row = 8;
                    this.column = 13;
                    this.colourBand = "10";
                    break;

                case 101:
                    this.row = 8;
                    this.column = 14;
                    this.colourBand = "10";
                    break;

                case 102:
                    this.row = 8;
                    this.column = 15;
                    this.colourBand = "10";
                    break;

                case 103:
                    this.row = 8;
                    this.column = 16;
                    this.colourBand = "10";
                    break;

                // Any number outside 1 to 103 matches no case. Row and column stay 0, the same
                // cell as element 1, and colourBand stays null, so BrushKey becomes
                // "PeriodicTableBrush".
                default:
                    break;
            }
        }

        private string autoID;
        /// <summary>
        /// Set from the symbol by the parameterized constructors. A later change to Symbol does not
        /// update it.
        /// </summary>
        public string AutoID
        {
            get
            {
                return this.autoID;
            }
            set
            {
                if( this.autoID != value )
                {
                    this.autoID = value;
                    RaisePropertyChanged( "AutoID" );
                }
            }
        }
    }
}
