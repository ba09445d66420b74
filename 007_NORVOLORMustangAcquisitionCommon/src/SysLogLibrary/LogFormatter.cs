using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    // Provide serialization/deserialization and compression/decoding transformation for tcp communication
    public static class LogFormatter
    {
        public enum LogCompressType
        {
            LogFormatInvalid = 0x00,
            LogFormatCompressed = 0x05,
            LogFormatPlain = 0x0a
        }

        public enum LogMsgType
        {
            LogMsgTypeInvalid = 0x00,
            LogMsgTypeJournal = 0x03,
            LogMsgTypeEnvironamental = 0x05
        }

        private static readonly log4net.ILog logConsole = log4net.LogManager.GetLogger("Console");

        // binary formatter is little endian based. 
        // so transformation is not needed for a network connection.
        // return the serialized data in byte array, not yet ready to be send to tcp, yetr to be combined with zip(deflate) or gzip.
        private static byte[] LogObjToByteArray(Object LogData)
        {
            if (LogData == null)
            {
                return null;
            }

            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, LogData);
                return ms.ToArray();
            }
        }


        // deserialize an array of bytes to an object. In Log, it can be an array list, arbitrary obj, and string.
        // assume the inputed data is not network encoded.
        private static Object ByteArrayToObject(byte[] msg)
        {
            if (msg == null)
            {
                return null;
            }

            BinaryFormatter bf = new BinaryFormatter { Binder = KnownTypesBinder.Instance };
            using (MemoryStream ms = new MemoryStream(msg))
            {
                return (Object)bf.Deserialize(ms);
            }
        }


        // serialize, and then possible compressed and encoded into network format
        public static Object LogToNetworkFormat(Object msg, LogCompressType compression)
        {
            Object retObj = null;
            switch (compression)
            {
                case LogCompressType.LogFormatCompressed:
                    using (MemoryStream originalMemoryStream = new MemoryStream(LogObjToByteArray(msg)))
                    {
                        using (MemoryStream compressedStream = new MemoryStream())
                        {

                            using (GZipStream compressionStream = new GZipStream(compressedStream, CompressionMode.Compress))
                            { originalMemoryStream.CopyTo(compressionStream); }

                            retObj = compressedStream.ToArray();
                        }
                    }
                    break;
                case LogCompressType.LogFormatPlain:
                    retObj = LogObjToByteArray(msg);
                    break;
                default:
                    logConsole.ErrorFormat("{0}: bad formatting request {1}", MethodBase.GetCurrentMethod().ToString(), compression.ToString());
                    break;
            }

            return retObj;
        }


        // first decode the compressing if needed, deserialize the message.
        public static Object LogFromNetworkFormat(Object msg, LogCompressType compression)
        {
            Object rObj = null;

            byte[] aBytes = msg as byte[];
            switch (compression)
            {
                case LogCompressType.LogFormatCompressed:
                    using (MemoryStream compressStream = new MemoryStream(aBytes))
                    {
                        using (MemoryStream originalMemoryStream = new MemoryStream())
                        {
                            using (GZipStream compressionStream = new GZipStream(compressStream, CompressionMode.Decompress))
                            { compressionStream.CopyTo(originalMemoryStream); }

                            rObj = ByteArrayToObject(originalMemoryStream.ToArray());
                        }
                    }
                    break;
                case LogCompressType.LogFormatPlain:
                    rObj = ByteArrayToObject(aBytes);
                    break;
                default:
                    logConsole.ErrorFormat("{0}: bad formatting request {1}", MethodBase.GetCurrentMethod().ToString(), compression.ToString());
                    break;
            }

            return rObj;
        }
    }
}
