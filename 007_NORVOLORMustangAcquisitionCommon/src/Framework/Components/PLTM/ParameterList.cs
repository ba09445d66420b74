namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;

    /// <summary>
    ///   Parameter List class.
    /// </summary>
    [DataContract(Namespace = ComponentDataUris.BeamControlNamespaceUri, Name = "ParameterList")]
    public class ParameterList
    {
        /// <summary>
        /// size of item in bytes.
        /// </summary>
        public const int ItemSize = 4;

        /// <summary>
        /// The items.
        /// </summary>
        private List<ParameterListItem> items;

        /// <summary>
        /// The cached_items.
        /// </summary>
        private ReadOnlyCollection<ParameterListItem> cached_items;

        /// <summary>
        /// The cached_buffer.
        /// </summary>
        private byte[] cached_buffer;

        /// <summary>
        /// Flag indicating whether collection is frozen.
        /// </summary>
        private bool frozen;

        /// <summary>
        ///   Initializes a new instance of the <see cref="ParameterList" /> class.
        /// </summary>
        public ParameterList()
        {
            // Only this path and the copying constructors start with a list of items. Lists built
            // from bytes create their items lazily.
            this.items = new List<ParameterListItem>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterList"/> class.
        /// </summary>
        /// <param name="buffer">
        /// The buffer.
        /// </param>
        public ParameterList(byte[] buffer)
        {
            // The buffer is kept without copying and is frozen at once. The items stay null until
            // Parameters is first read.
            this.cached_buffer = buffer;
            this.Freeze();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterList"/> class.
        /// </summary>
        /// <param name="parameterList">
        /// The parameter list.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// parameterList must be provided
        /// </exception>
        public ParameterList(ParameterList parameterList)
            : this()
        {
            if (parameterList == null)
            {
                throw new ArgumentNullException("parameterList", "parameterList must be provided");
            }

            // The item references are copied, so the source list is not changed by what happens to
            // this one, and this list starts unfrozen.
            this.items.AddRange(parameterList.Parameters.Select(p => p));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterList"/> class.
        /// </summary>
        /// <param name="parameterList">
        /// The parameter list.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// parameterList must be provided
        /// </exception>
        public ParameterList(IEnumerable<ParameterListItem> parameterList)
            : this()
        {
            if (parameterList == null)
            {
                throw new ArgumentNullException("parameterList", "parameterList must be provided");
            }

            this.items.AddRange(parameterList);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterList"/> class.
        /// </summary>
        /// <param name="parameterList">
        /// The parameter list.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// parameterList must be provided
        /// </exception>
        public ParameterList(params ParameterListItem[] parameterList)
            : this()
        {
            if (parameterList == null)
            {
                throw new ArgumentNullException("parameterList", "parameterList must be provided");
            }

            this.items.AddRange(parameterList);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterList"/> class.
        /// </summary>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        public ParameterList(IEnumerable<uint> parameters)
            : this()
        {
            // Each raw 32-bit value becomes a generic item. Typed decoding happens only when the
            // list is read back from bytes.
            this.items.AddRange(parameters.Select(p => new ParameterListItem(p)));
        }

        /// <summary>
        /// The freeze.
        /// </summary>
        public void Freeze()
        {
            // Freezing cannot be undone. Once frozen, Add, AddRange and the Values setter all
            // throw.
            this.frozen = true;
        }

        /// <summary>
        /// The check frozen.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Collection is frozen
        /// </exception>
        private void CheckFrozen()
        {
            if (this.frozen)
            {
                throw new InvalidOperationException("Collection is frozen");
            }
        }

        /// <summary>
        /// The add.
        /// </summary>
        /// <param name="identifier">
        /// The identifier.
        /// </param>
        public void Add(Enum identifier)
        {
            this.Add(new ParameterListItem(identifier));
        }

        /// <summary>
        /// The add.
        /// </summary>
        /// <param name="identifier">
        /// The identifier.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public void Add(byte identifier, ushort value)
        {
            this.Add(new ParameterListItem(identifier, value));
        }

        /// <summary>
        /// The add.
        /// </summary>
        /// <param name="identifier">
        /// The identifier.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public void Add(Enum identifier, ushort value)
        {
            this.Add(new ParameterListItem(identifier, value));
        }

        /// <summary>
        /// The add.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        internal void Add(ParameterListItem item)
        {
            this.CheckFrozen();
            this.items.Add(item);
            // Clearing the cache makes the next read of Parameters wrap the updated list.
            this.cached_items = null;
        }

        /// <summary>
        /// The add range.
        /// </summary>
        /// <param name="items">
        /// The items.
        /// </param>
        internal void AddRange(IEnumerable<ParameterListItem> items)
        {
            this.CheckFrozen();
            this.items.AddRange(items);
            this.cached_items = null;
        }

        /// <summary>
        /// Gets the is binary.
        /// Gets a value indicating whether IsBinary.
        /// </summary>
        internal bool IsBinary
        {
            get
            {
                return this.cached_buffer != null;
            }
        }

        /// <summary>
        /// The to bytes.
        /// </summary>
        /// <returns>
        /// The <see cref="byte[]"/>.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// Collection is not frozen.
        /// </exception>
        public byte[] ToByteArray()
        {
            // Freezing is required so that the cached buffer can never fall out of step with later
            // additions.
            if (!this.frozen)
            {
                throw new InvalidOperationException("Collection is not frozen");
            }

            if (this.cached_buffer == null)
            {
                // Each item takes 4 bytes, so three items need a 12-byte buffer.
                var buffer = new byte[this.items.Count * 4];
                using (var ms = new MemoryStream(buffer))
                {
                    using (var parser = new ParameterSerializer(ms))
                    {
                        foreach (ParameterListItem p in this.Parameters)
                        {
                            parser.Write(p);
                        }
                    }
                }
                // The buffer is built once and then returned on every later call.
                this.cached_buffer = buffer;
            }

            return this.cached_buffer;
        }

        /// <summary>
        /// The from base 64 string.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// The <see cref="ParameterList"/>.
        /// </returns>
        public static ParameterList FromBase64String(string data)
        {
            // Malformed Base64 throws FormatException from Convert.FromBase64String.
            return new ParameterList(ParameterSerializer.FromBase64(data));
        }

        /// <summary>
        /// The from hex string.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// The <see cref="ParameterList"/>.
        /// </returns>
        public static ParameterList FromHexString(string data)
        {
            // Odd-length or non-hex input throws before any list is created.
            return new ParameterList(ParameterSerializer.FromHexString(data));
        }

        /// <summary>
        /// The to base 64 string.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string ToBase64String()
        {
            byte[] data = this.ToByteArray();
            return ParameterSerializer.ToBase64(data, 0, data.Length);
        }

        /// <summary>
        /// The to hex string.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string ToHexString()
        {
            byte[] data = this.ToByteArray();
            return ParameterSerializer.ToHexString(data, 0, data.Length);
        }

        /// <summary>
        /// Gets Count.
        /// </summary>
        public int Count
        {
            get
            {
                if (this.items != null)
                {
                    return this.items.Count;
                }

                // Integer division drops trailing bytes, so a 10-byte buffer counts as 2 items.
                return this.cached_buffer.Length / 4;
            }
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        public ReadOnlyCollection<ParameterListItem> Parameters
        {
            get
            {
                if (this.cached_items == null)
                {
                    if (this.items == null)
                    {
                        // Decoding uses a new serializer, so component context starts at Unknown
                        // each time and is taken only from id items inside this buffer.
                        this.items = new List<ParameterListItem>();
                        using (var ms = new MemoryStream(this.cached_buffer))
                        {
                            using (var parser = new ParameterSerializer(ms))
                            {
                                for (int i = 0; i < this.cached_buffer.Length / 4; i++)
                                {
                                    this.items.Add(parser.Read());
                                }
                            }
                        }
                    }

                    this.cached_items = new ReadOnlyCollection<ParameterListItem>(this.items);
                }

                return this.cached_items;
            }
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <value>
        /// Values.
        /// </value>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "For JSOn so is fine...")]
        [JsonProperty]
        public uint[] Values
        {
            get
            {
                // A new array is built on every get, so changing it never affects the list.
                return this.Parameters.Select(p => p.Value).ToArray();
            }

            set
            {
                // A frozen list throws here. A null value yields an empty list.
                this.CheckFrozen();
                this.items = value == null
                                 ? new List<ParameterListItem>()
                                 : new List<ParameterListItem>(value.Select(p => new ParameterListItem(p)));
                this.cached_items = null;
            }
        }

        /// <summary>
        /// The to string override.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString()
        {
            // Each parameter's text goes on its own line, separated by CRLF.
            return string.Join(string.Empty + "\r\n", this.Parameters.Select(p => p.ToString()).ToArray());
        }
    }
}
