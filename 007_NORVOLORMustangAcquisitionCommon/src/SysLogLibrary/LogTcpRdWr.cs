using System;
using System.Linq;
using System.Net.Sockets;

//  Basis for the log communication functions
//  it is included in LogServer and  LogClientConnection as a base class.
//  
//  all communication protocols are handled here
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    public class LogTcpRdWr
    {
        public static readonly log4net.ILog LogConsole = log4net.LogManager.GetLogger("Console");

        // the address of a network connections between two apps
        public TcpClient ConnectionHandle { get; set; }

        public LogFormatter.LogCompressType UsingCompression { get; set; } = LogFormatter.LogCompressType.LogFormatPlain;


        // this is peculiar of Mustang Sentinel
        public bool RemoteEndConnected()
        {
            return !((ConnectionHandle.Client.Poll(0, SelectMode.SelectRead) && ConnectionHandle.Client.Available == 0));
        }

        public void LogTcpSendData(Object msg)
        {
            LogTcpSend(msg, this.UsingCompression);
        }

        public void LogTcpSendCtl(Object msg)
        {
            LogTcpSend(msg, LogFormatter.LogCompressType.LogFormatPlain);
        }

        public void LogTcpSend(Object msg, LogFormatter.LogCompressType Compression)
        {
            Object serializedObj = LogFormatter.LogToNetworkFormat(msg, Compression);
            var serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            {
                serializer.Serialize(ConnectionHandle.GetStream(), serializedObj);
            }
            catch (Exception ex)
            {
                if (!(ex is System.IO.IOException || ex is System.Net.Sockets.SocketException))
                {
                    // the log file may be the global log, not the journal log
                    LogConsole.DebugFormat("Unexpected Exception while sending message to  tcp connection {0} {1}", ConnectionHandle.Client.RemoteEndPoint.ToString(), ex);
                }

                throw;
            }
        }


        // blocking
        public Object LogTcpRecvData()
        {
            return LogTcpRecv(this.UsingCompression);
        }

        public Object LogTcpRecvCtl()
        {
            return LogTcpRecv(LogFormatter.LogCompressType.LogFormatPlain);
        }

        private Object LogTcpRecv(LogFormatter.LogCompressType Compression)
        {
            Object networkObj;
            Object retObj = null;
            var deserializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = Infrastructure.KnownTypesBinder.Instance };
            try
            {
                networkObj = deserializer.Deserialize(ConnectionHandle.GetStream());
                if (networkObj == null)
                {
                    LogConsole.Debug("LogTcpRecv: Deserialization error!");
                    return null;
                }

                retObj = LogFormatter.LogFromNetworkFormat(networkObj, Compression);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                // a problem of the tcp connection, possibly closed already?
                LogConsole.DebugFormat("Exception while receiving message from tcp connection {0}", ConnectionHandle.Client.RemoteEndPoint.ToString());
                return null;
            }
            catch (System.IO.IOException)
            {
                // This usually happens if the remote end just closes the connection, for any reason.
                LogConsole.Debug("Exception while receiving message from tcp connection: connection forcibly closed");
                return null;
            }
            catch (NullReferenceException)
            // this happens when the client closed the connection, but this end still trys to receive
            // maybe due to a combination of C# and Linux? 
            {
                LogConsole.DebugFormat("Exception while receiving message from tcp connection {0}: unknow?", ConnectionHandle?.Client?.RemoteEndPoint?.ToString());
                return null;
            }
            // as a last resort
            catch
            {
                throw;
            }

            return retObj;
        }
    }
}
