/*
 * Holds configuration parameters in a name-to-value map and converts it to and from a framed
 * binary block of JSON text. The frame holds a 16-bit id 0x55aa, a 16-bit byte length, the ASCII
 * JSON bytes, and a 16-bit CRC over the id, length and bytes in that order. Serialize writes this
 * frame. Deserialize checks the id and the CRC, then adds the JSON's top-level properties to the
 * map. Names are lowercased on every write, lookup and removal, which makes access
 * case-insensitive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Crc;
using System.IO;
using System.Threading;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Extensions;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Configuration
{
    public class JsonConfigurationManager : IJsonConfigurationManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const ushort JSON_CONFIG_ID = 0x55aa;

        private readonly ExpandoObject configurationParameters;

        #region constructors
        public JsonConfigurationManager ()
        {
            configurationParameters = new ExpandoObject();
        }
        #endregion constructors

        #region public member functions
        public IDictionary<string, T> GetParameters<T>() {
            // ExpandoObject implements only IDictionary<string, object>, so this returns the live
            // map when T is object and null for any other T.
            return configurationParameters as IDictionary<string, T>;
        }
        public bool Deserialize (System.IO.Stream stream) {
            try {
                // Disposing the reader also closes the caller's stream.
                using (BinaryReader reader = new BinaryReader(stream)) {
                    ushort readId = reader.ReadUInt16();
                    if (readId != JSON_CONFIG_ID) {
                        throw new ConfigurationIdException(readId, JSON_CONFIG_ID,
                            string.Format("Configuration id check failed, read: 0x{0:X4}, expected: 0x{1:X4}", readId, JSON_CONFIG_ID));
                    }

                    ushort dataLength = reader.ReadUInt16();
                    // If the stream ends early, ReadBytes returns fewer bytes and the CRC read
                    // after it throws, so Deserialize returns false.
                    byte[] jsonData = reader.ReadBytes(dataLength);
                    ushort readCrc = reader.ReadUInt16();

                    ushort calculatedCrc = Crc16.CalculateCrc(0, BitConverter.GetBytes(readId));
                    calculatedCrc = Crc16.CalculateCrc(calculatedCrc, BitConverter.GetBytes(dataLength));
                    calculatedCrc = Crc16.CalculateCrc(calculatedCrc, jsonData);
                    if (readCrc != calculatedCrc) {
                        throw new InvalidDataException(
                            string.Format("Crc cehck failed, read: 0x{0:X4}, calculated: 0x{1:X4}", readCrc, calculatedCrc));
                    }

                    string json = Encoding.ASCII.GetString(jsonData, 0, dataLength);
                    // Trailing CR, LF and NUL characters are removed so that padding after the
                    // JSON text never reaches the parser.
                    json = json.TrimEnd(new char[] { '\r', '\n', '\0' });
                    dynamic jsonEntries = JsonConvert.DeserializeObject(json);

                    // Each top-level JSON property becomes an entry keyed by its lowercased name,
                    // and its value stays the parsed JSON token. Two names that differ only in
                    // case make ToDictionary throw, so Deserialize returns false.
                    configurationParameters.AddAll<string, object>(((PropertyDescriptorCollection)TypeDescriptor.GetProperties(jsonEntries))
                        .Cast<PropertyDescriptor>()
                        .Select(p => p)
                        .ToDictionary(p => p.Name.ToLowerInvariant(), p => jsonEntries[p.Name]));
                }
                return true;
            } catch (ConfigurationIdException) {
                throw;
            } catch (ThreadAbortException) {
                throw;
            } catch (Exception e) {
                Log.ErrorFormat("[JsonConfigurationManager] Error deserializing data: " + e.Message);
            }
            return false;
        }

        public bool Remove (string propertyName) {
            return ((IDictionary<string, object>)configurationParameters).Remove (propertyName.ToLowerInvariant());
        }

        /// <summary>
        /// The payload must fit in 65535 bytes because its length is written as a 16-bit value.
        /// Characters outside ASCII are encoded as '?'.
        /// </summary>
        public byte[] Serialize () {
            string jsonString = JsonConvert.SerializeObject(configurationParameters);
            byte[] jsonData = Encoding.ASCII.GetBytes(jsonString);

            ushort crc = Crc16.CalculateCrc(0, BitConverter.GetBytes(JSON_CONFIG_ID));
            crc = Crc16.CalculateCrc(crc, BitConverter.GetBytes((ushort) jsonData.Length));
            crc = Crc16.CalculateCrc(crc, jsonData);

            using (MemoryStream ms = new MemoryStream()) {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(JSON_CONFIG_ID);
                writer.Write ((ushort) jsonData.Length);
                writer.Write(jsonData);
                writer.Write(crc);

                // ToArray returns only the bytes actually written, not the stream's whole internal
                // buffer.
                return ms.ToArray();
            }
        }
        #endregion public member functions

        #region public properties

        /// <summary>
        /// Reading a missing name returns null. Writing replaces the existing entry or adds a new
        /// one under the lowercased name. A null name throws.
        /// </summary>
        public dynamic this [string propertyName] {
            get {
                return configurationParameters != null && ((IDictionary<string, object>)configurationParameters).ContainsKey(propertyName.ToLowerInvariant())
                    ? ((IDictionary<string, object>)configurationParameters) [propertyName.ToLowerInvariant()]
                    : null;
            }
            set {
                if (((IDictionary<string, object>)configurationParameters).ContainsKey (propertyName.ToLowerInvariant())) {
                    ((IDictionary<string, object>)configurationParameters) [propertyName.ToLowerInvariant()] = value;
                } else {
                    ((IDictionary<string, object>)configurationParameters).Add (propertyName.ToLowerInvariant(), value);
                }

            }
        }
        #endregion public properties
    }
}
