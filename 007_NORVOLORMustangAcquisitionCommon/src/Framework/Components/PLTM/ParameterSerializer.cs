namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using BeamControl.ParameterListItems;

    /// <summary>
    /// Serializer for parameter arguments to be written to Tcp stream.
    /// </summary>
    public class ParameterSerializer : IDisposable
    {
        /// <summary>
        /// The parameter list map.
        /// </summary>
        private readonly Dictionary<FunctionalComponentId, Dictionary<byte, Func<uint, ParameterListItem>>> plMap =
            new Dictionary<FunctionalComponentId, Dictionary<byte, Func<uint, ParameterListItem>>>
                {
                    {
                        FunctionalComponentId.Unknown,
                        ParameterListBuilder.ParameterListMap
                    }
                };

        /// <summary>
        /// The wr stream.
        /// </summary>
        private BinaryWriter wrStream;

        /// <summary>
        /// The rd stream.
        /// </summary>
        private BinaryReader rdStream;

        /// <summary>
        /// The currentFunctional component id.
        /// </summary>
        private FunctionalComponentId current_functional_component_id = FunctionalComponentId.Unknown;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterSerializer"/> class.
        /// </summary>
        /// <param name="stream">
        /// The stream.
        /// </param>
        public ParameterSerializer(Stream stream)
        {
            // Both the writer and the reader wrap the same stream and share its position.
            // Disposing either one closes the stream by default.
            this.wrStream = new BinaryWriter(stream);
            this.rdStream = new BinaryReader(stream);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ParameterSerializer"/> class.
        /// </summary>
        ~ParameterSerializer()
        {
            // The finalizer passes false, so it never touches the managed writer or reader, which
            // may already have been finalized.
            this.Dispose(false);
        }

        /// <summary>
        /// The write.
        /// </summary>
        /// <param name="list">
        /// The list.
        /// </param>
        public void Write(ParameterList list)
        {
            // A list built from bytes is written out verbatim from its buffer. Calling ToByteArray
            // on an unfrozen list throws.
            if (list.IsBinary)
            {
                this.Write(list.ToByteArray());
            }
            else
            {
                foreach (ParameterListItem p in list.Parameters)
                {
                    this.Write(p);
                }
            }
        }

        /// <summary>
        /// The write.
        /// </summary>
        /// <param name="functionalComponentId">
        /// The functional component id.
        /// </param>
        /// <param name="list">
        /// The list.
        /// </param>
        public void Write(FunctionalComponentId functionalComponentId, ParameterList list)
        {
            // The component id item is always written first, so a reader can pick the matching
            // parameter map for the items after it.
            this.Write(
                new ParameterListItem(ParameterId_Common.FunctionalComponentId, (ushort)functionalComponentId));
            if (list != null)
            {
                // The list must already be frozen, or ToByteArray throws
                // InvalidOperationException.
                this.wrStream.Write(list.ToByteArray());
            }
        }

        /// <summary>
        /// The write.
        /// </summary>
        /// <param name="packet">
        /// The packet.
        /// </param>
        public void Write(ParameterListPacket packet)
        {
            // The component header goes in front of the list items. The reader depends on this
            // order when it decodes them.
            this.Write(
                new ParameterListItem(
                    ParameterId_Common.FunctionalComponentId,
                    (ushort)packet.FunctionalComponentId));
            if (packet.ParameterList != null)
            {
                // Lists held by a packet through its two-argument constructor have already been
                // frozen there.
                this.Write(packet.ParameterList);
            }
        }

        /// <summary>
        /// The write.
        /// </summary>
        /// <param name="identifier">
        /// The identifier.
        /// </param>
        public void Write(Enum identifier)
        {
            this.Write(new ParameterListItem(identifier));
        }

        /// <summary>
        /// The write.
        /// </summary>
        /// <param name="identifier">
        /// The identifier.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        public void Write(Enum identifier, ushort data)
        {
            this.Write(new ParameterListItem(identifier, data));
        }

        /// <summary>
        /// The write.
        /// </summary>
        /// <param name="identifier">
        /// The identifier.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        public void Write(byte identifier, ushort data)
        {
            this.Write(new ParameterListItem(identifier, data));
        }

        /// <summary>
        /// The write.
        /// </summary>
        /// <param name="identifier">
        /// The identifier.
        /// </param>
        public void Write(byte identifier)
        {
            this.Write(new ParameterListItem(identifier));
        }

        /// <summary>
        /// The write.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        public void Write(ParameterListItem item)
        {
            this.Write(item.Value);
        }

        /// <summary>
        /// The write.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        public void Write(uint value)
        {
            // BinaryWriter writes little-endian, so 0x12345678 goes out as the bytes 78 56 34 12.
            this.wrStream.Write(value);
        }

        /// <summary>
        /// The write.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        public void Write(byte[] data)
        {
            this.wrStream.Write(data);
        }

        /// <summary>
        /// The to base 64.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="offset">
        /// The offset.
        /// </param>
        /// <param name="length">
        /// The length.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string ToBase64(byte[] data, int offset, int length)
        {
            // Base64FormattingOptions.None gives a single line with no line breaks inserted.
            return Convert.ToBase64String(data, offset, length, Base64FormattingOptions.None);
        }

        /// <summary>
        /// The from base 64.
        /// </summary>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        public static byte[] FromBase64(string input)
        {
            return Convert.FromBase64String(input);
        }

        /// <summary>
        /// The to hex string.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="offset">
        /// The offset.
        /// </param>
        /// <param name="length">
        /// The length.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string ToHexString(byte[] data, int offset, int length)
        {
            // Removing the dashes turns "0A-FF" into "0AFF", two uppercase digits per byte.
            return BitConverter.ToString(data, offset, length).Replace("-", string.Empty);
        }

        /// <summary>
        /// The from hex string.
        /// </summary>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// input has odd number of digits
        /// </exception>
        public static byte[] FromHexString(string input)
        {
            // An empty string passes this check and gives an empty array. Characters that are not
            // hex digits make Convert.ToByte throw FormatException.
            if (input.Length % 2 == 1)
            {
                throw new ArgumentException("The value cannot have an odd number of digits", "input");
            }

            return Enumerable.Range(0, input.Length / 2)
                .Select(x => Convert.ToByte(input.Substring(x * 2, 2), 16))
                .ToArray();
        }

        /// <summary>
        /// The read.
        /// </summary>
        /// <returns>
        /// The <see cref="ParameterListItem"/>.
        /// </returns>
        public ParameterListItem Read()
        {
            // A stream with fewer than 4 bytes left throws EndOfStreamException.
            uint value = this.rdStream.ReadUInt32();
            return this.ToParameterListItem(value);
        }

        /// <summary>
        /// The to parameter list item.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="ParameterListItem"/>.
        /// </returns>
        public ParameterListItem ToParameterListItem(uint value)
        {
            byte identifier = ParameterListItem.GetIdentifierValue(value);

            ParameterListItem item = null;

            switch (identifier)
            {
                case (byte)ParameterId_Common.Reserved_F0:
                case (byte)ParameterId_Common.Reserved_F1:
                case (byte)ParameterId_Common.Reserved_F2:
                case (byte)ParameterId_Common.Reserved_F3:
                case (byte)ParameterId_Common.Reserved_F4:
                case (byte)ParameterId_Common.Reserved_F5:
                case (byte)ParameterId_Common.Reserved_F6:
                case (byte)ParameterId_Common.Reserved_F7:
                case (byte)ParameterId_Common.Reserved_F8:
                case (byte)ParameterId_Common.Reserved_F9:
                case (byte)ParameterId_Common.Reserved_FA:
                case (byte)ParameterId_Common.Reserved_FB:
                case (byte)ParameterId_Common.Reserved_FC:
                    item = new ReservedParameter(value);
                    break;
                // Reading a component id item changes how every following item is decoded, so the
                // order of items in the stream matters.
                case (byte)ParameterId_Common.FunctionalComponentId:
                    item = new TargetFunctionalComponentParameter(value);
                    this.current_functional_component_id =
                        ((TargetFunctionalComponentParameter)item).ComponentId;
                    break;
                case (byte)ParameterId_Common.Pause:
                    item = new PauseParameter(value);
                    break;
                case (byte)ParameterId_Common.EndOfData:
                    item = new EndOfDataParameter(value);
                    break;
                // Lookups use the most recently read component id. An id with no map here, or an
                // identifier missing from the map, falls through to the generic item.
                default:
                    Dictionary<byte, Func<uint, ParameterListItem>> submap;
                    Func<uint, ParameterListItem> func;

                    if (this.plMap.TryGetValue(this.current_functional_component_id, out submap)
                        && submap.TryGetValue(identifier, out func))
                    {
                        item = func.Invoke(value);
                    }

                    break;
            }

            // Any value that is not recognised still comes back as a plain item, so this method
            // never returns null.
            return item ?? new ParameterListItem(value);
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        private void Dispose(bool disposing)
        {
            // The fields are set to null so that a second Dispose call does nothing.
            if (disposing)
            {
                if (this.wrStream != null)
                {
                    this.wrStream.Dispose();
                    this.wrStream = null;
                }
                
                if (this.rdStream != null)
                {
                    this.rdStream.Dispose();
                    this.rdStream = null;
                }
            }

            // there are no unmanaged resources to release, but
            // if we add them, they need to be released here.
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
    }
}
