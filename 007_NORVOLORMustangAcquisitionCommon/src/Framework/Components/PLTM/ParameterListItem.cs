using System;
using System.Globalization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
    /// <summary>
    /// Represents an item in a schedule list or trigger list.
    /// </summary>
    public class ParameterListItem : IEquatable<ParameterListItem>
    {
        /// <summary>
        /// Polynomial that divides the values in the CRC calculation
        /// </summary>
        private const byte DIVISOR = 7;

        /// <summary>
        /// Instance of the look up table
        /// </summary>
        private static byte[] crc_lut;

        /// <summary>
        /// Value of the item
        /// </summary>
        private uint? _value;

        /// <summary>
        /// Signature: Private parameterless empty constructor, for making reference type POCO instances empty (instead of null). Do not use in code. 
        /// </summary>
        private ParameterListItem()
        {
            // Every field stays zero, so Value is 0 and the CRC is not computed from the
            // identifier and data; this instance does not carry a checksum that matches its
            // contents.
            Identifier = null;
            IdentifierValue = 0;
            Data = 0;
            CRC = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListItem"/> class.
        /// This constructor is specific for enums with the backing type byte.
        /// If the underlying type of the enum isn't byte, use the <see cref="ParameterListItem(byte, ushort)"/> constructor instead.
        /// </summary>
        /// <param name="identifier">The identifier of the list item.</param>
        /// <param name="data">The data of the list item.</param>
        public ParameterListItem(Enum identifier, ushort data)
        {
            Identifier = identifier;
            // Convert.ToByte throws OverflowException when the enum's numeric value exceeds 255,
            // so enums with wider backing types must go through the byte constructor.
            IdentifierValue = Convert.ToByte(identifier, CultureInfo.InvariantCulture);
            Data = data;
            // The CRC is computed after IdentifierValue and Data are both set, because
            // CalculateCRC reads them both.
            CRC = CalculateCRC();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListItem"/> class.
        /// This constructor is specific for enums with the backing type byte and leaves the <see cref="Data"/> property as 0.
        /// If the underlying type of the enum isn't byte, use the <see cref="ParameterListItem(byte, ushort)"/> constructor instead.
        /// </summary>
        /// <param name="identifier">The identifier of the list item.</param>
        public ParameterListItem(Enum identifier)
            : this(identifier, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListItem"/> class.
        /// </summary>
        /// <param name="identifier">The identifier of the list item.</param>
        /// <param name="data">The data of the list item.</param>
        public ParameterListItem(byte identifier, ushort data)
        {
            Identifier = null;
            IdentifierValue = identifier;
            // SetDataValue is used so that Data, CRC and the cached Value stay consistent with one
            // another.
            SetDataValue(data);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListItem"/> class and leaves the <see cref="Data"/> as 0.
        /// </summary>
        /// <param name="identifier">The identifier of the list item.</param>
        public ParameterListItem(byte identifier)
            : this(identifier, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListItem"/> class.
        /// </summary>
        /// <param name="value">The value composed of identifier, crc and data.</param>
        public ParameterListItem(uint value)
        {
            Identifier = null;
            // The layout is CRC in bits 24 to 31, identifier in bits 16 to 23 and data in bits 0
            // to 15; for example, 0xA5120034 gives CRC 0xA5, identifier 0x12 and data 0x0034.
            IdentifierValue = GetIdentifierValue(value);
            Data = (ushort)(value & 0xFFFF);
            // The CRC is taken from the word as received and is never recomputed, so a mismatched
            // checksum is kept as it is and survives into Value and equality.
            CRC = (byte)((value >> 24) & 0xFF);
        }

        /// <summary>
        /// Sets the data value and automatically calculates the CRC.
        /// </summary>
        /// <param name="data">The data value.</param>
        protected void SetDataValue(ushort data)
        {
            Data = data;
            CRC = CalculateCRC();

            // This clears the cached Value so that the next read rebuilds it from the new data and
            // CRC.
            _value = null;
        }

        /// <summary>
        /// Gets the <see cref="IdentifierValue"/> from the full <see cref="Value"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The identifier.</returns>
        internal static byte GetIdentifierValue(uint value)
        {
            return (byte)((value >> 16) & 0xFF);
        }

        /// <summary>
        /// Gets the <see cref="Data"/> from the full <see cref="Value"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The data.</returns>
        internal static ushort GetDataValue(uint value)
        {
            return (ushort)(value & 0xFFFF);
        }

        /// <summary>
        /// Calculates the CRC.
        /// </summary>
        /// <returns>System.Byte.</returns>
        private byte CalculateCRC()
        {
            // The table is built lazily on first use; the check and the build are not
            // synchronised, so two threads may each build it, but both produce identical contents.
            if (crc_lut == null)
            {
                CreateCrcLut();
            }

            byte remainder;
            // The register starts at 0xFF rather than 0, so an all-zero identifier and data still
            // produce a nonzero CRC.
            byte data = (byte)0xFF;
            remainder = (byte)(IdentifierValue ^ data);
            data = crc_lut[remainder];
            // Bytes are fed in the order identifier, data high byte, then data low byte, and
            // changing this order changes every CRC.
            remainder = (byte)(((Data >> 8) & 0xFF) ^ data);
            data = crc_lut[remainder];
            remainder = (byte)((Data & 0xFF) ^ data);
            data = crc_lut[remainder];
            return data;
        }

        /// <summary>
        /// Gets the CRC.
        /// </summary>
        /// <value>The CRC.</value>
        public byte CRC { get; private set; }

        /// <summary>
        /// Creates the CRC look up table.
        /// </summary>
        private static void CreateCrcLut()
        {
            if (crc_lut != null)
            {
                return;
            }

            byte[] lut = new byte[256];
            for (int dividend = 0; dividend < 256; ++dividend)
            {
                // remainder
                byte remainder = (byte)dividend;
                const byte bitmask = 128;

                // perform modulo-2 division, a byte at a time
                for (byte bit = 0; bit < 8; ++bit)
                {
                    // try to divide the current data bit
                    if ((remainder & bitmask) > 0)
                    {
                        // When the top bit is set, it is shifted out and the polynomial is XORed
                        // in; the cast to byte drops the x^8 term.
                        remainder = (byte)((remainder << 1) ^ DIVISOR);
                    }
                    else
                    {
                        remainder = (byte)(remainder << 1);
                    }
                }

                // store the result into the table
                lut[(byte)dividend] = remainder;
            }

            crc_lut = lut;
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>The data.</value>
        public ushort Data { get; private set; }

        /// <summary>
        /// Gets an empty list item (0 in properties)
        /// </summary>
        /// <value>The empty instance.</value>
        public static ParameterListItem Empty
        {
            // Each read returns a new instance, so callers can never share or change a common
            // empty item.
            get { return new ParameterListItem(); }
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        private Enum Identifier { get; set; }

        /// <summary>
        /// Gets the identifier value.
        /// </summary>
        /// <value>The identifier value.</value>
        public byte IdentifierValue { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            string name = "Unknown";
            if (Identifier != null)
            {
                name = Identifier.ToString();
                // Only a Bookmark identifier of type ParameterId_Common has its Data also shown as
                // a ParameterListBookmark name.
                if (typeof(ParameterId_Common) == Identifier.GetType())
                {
                    if (ParameterId_Common.Bookmark.Equals((ParameterId_Common)Identifier))
                    {
                        name = string.Format(CultureInfo.InvariantCulture, "{0} - {1}", name, (ParameterListBookmark)Data);
                    }
                }
            }

            return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", ToStringSimple(), name);
        }

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance without ID reference.
        /// </summary>
        /// <returns>A <see cref="string" /> that represents this instance.</returns>
        public string ToStringSimple()
        {
            return string.Format(CultureInfo.InvariantCulture, "Id: 0x{0:X2}, Data: 0x{1:X4}, CRC: 0x{2:X2}", IdentifierValue, Data, CRC);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // Hashing and equality both use the packed Value, so the enum identifier plays no
            // part; an enum-built item and a byte-built item with the same numbers are equal.
            return Value.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // The exact runtime type must match, so an instance of a derived class never equals an
            // instance of the base class, even when the values are the same.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return Equals(obj as ParameterListItem);
        }

        public bool Equals(ParameterListItem other)
        {
            if (other == null)
            {
                return false;
            }
            else
            {
                return Value == other.Value;
            }
        }

        /// <summary>
        /// Checks that the objects are equal.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(ParameterListItem a, ParameterListItem b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.Equals(b);
        }

        /// <summary>
        /// Checks that the objects are not equal.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <returns>If the operator is true.</returns>
        public static bool operator !=(ParameterListItem a, ParameterListItem b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns>The value.</returns>
        public uint Value
        {
            get
            {
                if (!_value.HasValue)
                {
                    // Operator precedence makes the shift happen before the mask, so this is (Id
                    // << 16) & 0x00FF0000; the result is cached until SetDataValue clears it.
                    uint tmp = (uint)IdentifierValue << 16 & 0x00FF0000u;
                    tmp |= ((uint)CRC << 24) & 0xFF000000u;
                    tmp |= Data & 0x00FFFFu;
                    _value = tmp;
                }

                return (uint)_value;
            }
        }
    }
}
