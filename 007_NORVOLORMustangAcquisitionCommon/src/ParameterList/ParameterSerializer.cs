/*
 * Reads and writes parameter-list words on one caller-supplied stream, through a BinaryReader and
 * a BinaryWriter built over it. Writing reduces items, lists and packets to each item's Value, or
 * to raw bytes for a binary list. Reading pulls one 32-bit header at a time and maps it to a typed
 * item. Directive identifiers are decoded directly, a FunctionalComponentId directive sets the
 * current target component, and later non-directive words are decoded through that component's map
 * in the static PlMap, which every instance shares. A map must be registered before a directive
 * naming its component is read, and any word without a match becomes a plain ParameterListItem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using log4net;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.Directive;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList
{
    public class ParameterSerializer : IDisposable
    {
        /// <summary>
        /// Used only to pick the PlMap key when a target-component directive is read.
        /// </summary>
        private readonly uint targetDeviceSerialNumber;
        private readonly static ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly static Dictionary<TargetComponentInfo, Dictionary<byte, Func<uint, ParameterListItem>>> PlMap = new Dictionary<TargetComponentInfo, Dictionary<byte, Func<uint, ParameterListItem>>>();

        /// <summary>
        /// Null until the first FunctionalComponentId word is read. While it is null, non-directive
        /// words decode as plain ParameterListItem objects.
        /// </summary>
        private TargetComponentInfo currentTargetComponentInfo;

        private BinaryReader rdStream;
        private BinaryWriter wrStream;

        /// <summary>
        /// Neither wrapper is created with leaveOpen, so disposing this serializer also closes the
        /// caller's stream.
        /// </summary>
        public ParameterSerializer(uint targetDeviceSerialNumber, System.IO.Stream stream)
        {
            this.currentTargetComponentInfo = null;
            this.targetDeviceSerialNumber = targetDeviceSerialNumber;

            this.rdStream = new BinaryReader(stream);
            this.wrStream = new BinaryWriter(stream);
        }

        /// <summary>
        /// The finalizer passes false, which releases nothing.
        /// </summary>
        ~ParameterSerializer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Unlike registration, a missing entry only logs a warning instead of throwing.
        /// </summary>
        internal static void DeregisterPlTargetComponentMap(TargetComponentInfo targetComponentInfo)
        {
            if (!PlMap.ContainsKey(targetComponentInfo))
            {
                Log.Warn($"[{nameof(ParameterSerializer)}] Cannot deregister target component map {targetComponentInfo} as it is not registered");
                return;
            }

            PlMap.Remove(targetComponentInfo);
        }

        /// <summary>
        /// Nulling the wrappers makes a second Dispose do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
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
        }

        public static byte[] FromBase64(string input)
        {
            return Convert.FromBase64String(input);
        }

        /// <summary>
        /// Parses each pair of characters as base 16; for example, "0aFF" gives {0x0A, 0xFF}. An
        /// empty string gives an empty array, and a non-hex pair throws FormatException from
        /// Convert.ToByte.
        /// </summary>
        public static byte[] FromHexString(string input)
        {
            if ((input.Length % 2) == 1)
            {
                throw new ArgumentException("The value cannot have an odd number of digits", nameof(input));
            }

            return Enumerable.Range(0, input.Length / 2).Select(x => Convert.ToByte(input.Substring(x * 2, 2), 16)).ToArray();
        }

        /// <summary>
        /// ReadUInt32 takes four bytes in little-endian order and throws EndOfStreamException at
        /// the end of the stream. The order of reads matters, because a target-component word
        /// changes how later words decode.
        /// </summary>
        internal ParameterListItem Read()
        {
            var header = this.rdStream.ReadUInt32();
            var item = this.ToParameterListItem(header);
            return item;
        }

        /// <summary>
        /// Registering the same key twice throws rather than replacing the map.
        /// </summary>
        internal static void RegisterPlTargetComponentMap(TargetComponentInfo targetComponentInfo, Dictionary<byte, Func<uint, ParameterListItem>> map)
        {
            if (PlMap.ContainsKey(targetComponentInfo))
            {
                throw new InvalidOperationException($"An map entry for target component {targetComponentInfo} already exists");
            }

            PlMap.Add(targetComponentInfo, map);
        }

        public static string ToBase64(byte[] data, int offset, int length)
        {
            return Convert.ToBase64String(data, offset, length, Base64FormattingOptions.None);
        }

        /// <summary>
        /// BitConverter gives "0A-FF", and removing the dashes yields the upper-case "0AFF" that
        /// FromHexString accepts.
        /// </summary>
        public static string ToHexString(byte[] data, int offset, int length)
        {
            var bytesAsHexStringWithDashes = BitConverter.ToString(data, offset, length);
            return bytesAsHexStringWithDashes.Replace("-", string.Empty);
        }

        private ParameterListItem ToParameterListItem(uint value)
        {
            var identifier = ParameterListItem.GetIdentifierValue(value);

            ParameterListItem item = null;
            switch (identifier)
            {
                case (byte)ParameterId_Directive.Cancel:
                case (byte)ParameterId_Directive.WaitForUpload:
                case (byte)ParameterId_Directive.PerformPeriodicReset:
                case (byte)ParameterId_Directive.DetectorTransfer:
                case (byte)ParameterId_Directive.SecondaryTransfer:
                case (byte)ParameterId_Directive.Bookmark:
                case (byte)ParameterId_Directive.Checkpoint:
                case (byte)ParameterId_Directive.Exit:
                case (byte)ParameterId_Directive.Jump:
                case (byte)ParameterId_Directive.Branch:
                case (byte)ParameterId_Directive.BranchOnDataCondition:
                case (byte)ParameterId_Directive.CountDown:
                case (byte)ParameterId_Directive.Call:
                    // All of these reserved identifiers become the same Reserved item.
                    item = new Directive.ParameterListItem_Directive_Reserved(value);
                    break;
                case (byte)ParameterId_Directive.FunctionalComponentId:
                    item = new Directive.ParameterListItem_Directive_TargetComponent(value);
                    // Single throws InvalidOperationException when no registered key, or more than
                    // one, matches this device serial number and component id. The map must
                    // therefore be registered before this word is read.
                    this.currentTargetComponentInfo = PlMap.Where(i => i.Key.DeviceSerialNumber == this.targetDeviceSerialNumber && i.Key.TargetComponentId == ((Directive.ParameterListItem_Directive_TargetComponent)item).TargetComponentId)
                        .Select(i => i.Key).Single();
                    break;
                case (byte)ParameterId_Directive.Pause:
                    item = new Directive.ParameterListItem_Directive_Pause(value);
                    break;
                case (byte)ParameterId_Directive.EndOfData:
                    item = new Directive.ParameterListItem_Directive_EndOfData(value);
                    break;
                default:
                    // The map is looked up on each call, so a deregistered map stops decoding even
                    // while it is still current.
                    if (this.currentTargetComponentInfo != null && PlMap.TryGetValue(this.currentTargetComponentInfo, out var map))
                    {
                        if (map.TryGetValue(identifier, out var f))
                        {
                            item = f(value);
                        }
                    }
                    break;
            }

            // This fallback also covers an identifier that is absent from the current map.
            return item ?? new ParameterListItem(value);
        }

        /// <summary>
        /// Write(5) with an int constant binds here, not to Write(uint), because C# prefers byte.
        /// Use a uint value to write a raw word.
        /// </summary>
        public void Write(byte identifier)
        {
            this.Write(new ParameterListItem(identifier));
        }

        public void Write(byte identifier, ushort data)
        {
            this.Write(new ParameterListItem(identifier, data));
        }

        /// <summary>
        /// BinaryWriter writes the bytes as they are, with no length prefix.
        /// </summary>
        public void Write(byte[] data)
        {
            this.wrStream.Write(data);
        }

        public void Write(Enum identifier)
        {
            this.Write(new ParameterListItem(identifier));
        }

        public void Write(Enum identifier, ushort data)
        {
            this.Write(new ParameterListItem(identifier, data));
        }

        public void Write(IParameterListItem item)
        {
            this.Write(item.Value);
        }

        /// <summary>
        /// A binary list goes out as its byte array; otherwise each parameter is written in
        /// enumeration order.
        /// </summary>
        public void Write(IParameterList list)
        {
            if (list.IsBinary)
            {
                this.Write(list.ToByteArray());
                return;
            }

            foreach (var x in list.Parameters)
            {
                this.Write(x);
            }
        }

        /// <summary>
        /// A packet without a parameter list writes nothing.
        /// </summary>
        public void Write(IParameterListPacket packet)
        {
            if (packet.ParameterList != null)
            {
                this.Write(packet.ParameterList);
            }
        }

        /// <summary>
        /// Writes four bytes in little-endian order, the format Read expects.
        /// </summary>
        public void Write(uint value)
        {
            this.wrStream.Write(value);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
