namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem.CommandHandlers
{
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
    using System;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Client command handler to support the initial handshake behaviour, to establish which protocol version we should
    /// use (the client will stipulate the maximum version it supports as it request handshake and the service will
    /// report the maximum it supports in its response). If the resulting version (selecting the one with the lowers id)
    /// isnt supported on either the client or service then a two-part handshake process will be used to converge on a
    /// common version.
    /// </summary>
    public class InitialHandshakeCommandHandler
    {
        /// <summary>
        /// This is the connection to the service. It is not owned here, because every reader and
        /// writer on it is created with leaveOpen set to true.
        /// </summary>
        private Stream stream;

        /// <summary>
        /// Initializes a new instance of the <see cref="InitialHandshakeCommandHandler"/> class.
        /// </summary>
        /// <param name="stream">Stream containing the connection to the file system service</param>
        public InitialHandshakeCommandHandler(Stream stream)
        {
            // The stream is checked once here, so Negotiate can use it without further checks.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            this.stream = stream;
        }

        /// <summary>
        /// Gets the client identifier returned by the service - this is the unique identifier for this client that the
        /// service will recognise in subsequent communications
        /// </summary>
        public string ClientId { get; }

        /// <summary>
        /// Handles the initial handshake communications with the file system service
        /// </summary>
        /// <param name="componentId">Identifies this component to the service</param>
        /// <param name="componentType">Identifies this component to the service</param>
        /// <param name="clientId">
        /// Optionally identify the client using a unique id - requesting that subsequent conversation uses
        /// this id
        /// </param>
        public void Negotiate(string componentId, ComponentType componentType, string clientId)
        {
            // Both ids are sent as length-prefixed strings and must be non-blank before anything
            // is sent.
            if (string.IsNullOrWhiteSpace(clientId))
            {
                throw new ArgumentException("A client id must be provided", "clientId");
            }

            if (string.IsNullOrWhiteSpace(componentId))
            {
                throw new ArgumentException("A componentId must be provided", "componentId");
            }

            using (var memoryStream = new MemoryStream())
            {
                using (var binaryWriter = new BinaryWriter(memoryStream, FileSystemProtocol.PROTOCOL_ENCODING, true))
                {
                    // Write the request
                    SendHandshake(FileSystemProtocol.PROTOCOL_VERSION_MAX, binaryWriter, componentId, componentType, clientId);
                    // The first phase offers PROTOCOL_VERSION_MAX. The service replies with an
                    // int32 command id, an int16 version and a bool that says whether that version
                    // is accepted.
                    memoryStream.WriteTo(this.stream);
                    memoryStream.Flush();

                    // The reader is created after the first request is written. It stays open for
                    // both phases so the second reply is read from the same reader.
                    using (var binaryReader = new BinaryReader(this.stream, FileSystemProtocol.PROTOCOL_ENCODING, true))
                    {
                        // Read response...
                        var idAcked = binaryReader.ReadInt32();
                        if (idAcked != (int)FileSystemProtocol.CommandId.Negotiate)
                        {
                            throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Initial handshake received unexpected response id ({0})", idAcked));
                        }

                        // Check proposed...
                        var protocolVersion = binaryReader.ReadInt16();
                        // If the service accepts, the exchange ends after a single round trip.
                        if (binaryReader.ReadBoolean() == true)
                        {
                            // Confirmed protocol version is OK
                            this.NegotiatedProtocolVersion = protocolVersion;
                            return;
                        }
                        else
                        {
                            // Send the proposed version back...
                            memoryStream.SetLength(0);
                            // The second phase sends back the version the service proposed.
                            // SendHandshake throws InvalidOperationException for any version other
                            // than 1.
                            SendHandshake(protocolVersion, binaryWriter, componentId, componentType, clientId);
                            memoryStream.WriteTo(this.stream);
                            memoryStream.Flush();

                            // Get the response...
                            idAcked = binaryReader.ReadInt32();
                            if (idAcked != (int)FileSystemProtocol.CommandId.Negotiate)
                            {
                                throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Initial handshake received unexpected response id ({0}) for phase 2", idAcked));
                            }

                            protocolVersion = binaryReader.ReadInt16();
                            // If the service still refuses in the second phase, negotiation fails.
                            // There is no third round.
                            if (binaryReader.ReadBoolean() == false)
                            {
                                throw new InvalidDataException("Initial handshake did not complete");
                            }
                            else
                            {
                                this.NegotiatedProtocolVersion = protocolVersion;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the negotiated firmware protocol version, available after the Negotiate command completes
        /// </summary>
        /// <value>
        /// The FW protocol version.
        /// </value>
        public short NegotiatedProtocolVersion { get; private set; }

        /// <summary>
        /// Sends the handshake.
        /// </summary>
        /// <param name="protocolVersion">The FW protocol version.</param>
        /// <param name="binaryWriter">The stream.</param>
        /// <param name="componentId">The component id.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="clientId">The client id.</param>
        /// <exception cref="System.InvalidOperationException">Thrown when the protocol version is not supported</exception>
        private static void SendHandshake(int protocolVersion, BinaryWriter binaryWriter, string componentId, ComponentType componentType, string clientId)
        {
            // Version 1 is the only layout that can be written. Any other value throws before any
            // bytes reach the buffer.
            if (protocolVersion == 1)
            {
                SendHandshakeVersion1(binaryWriter, componentId, componentType, clientId);
                return;
            }

            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Protocol verision {0} not supported", protocolVersion));
        }

        /// <summary>
        /// Writes a sendHanshake version1 to the specified binary writer.
        /// </summary>
        /// <param name="binaryWriter">The binary writer.</param>
        /// <param name="componentId">The component id.</param>
        /// <param name="componentType">Type of the component.</param>
        /// <param name="clientId">The client id.</param>
        private static void SendHandshakeVersion1(BinaryWriter binaryWriter, string componentId, ComponentType componentType, string clientId)
        {
            // Layout: sync byte, int32 Negotiate id, protocol version, component id string, int16
            // component type, client id string.
            binaryWriter.Write(FileSystemProtocol.PROTOCOL_SYNCHRONIZATION_BYTE);
            binaryWriter.Write((int)FileSystemProtocol.CommandId.Negotiate);

            binaryWriter.Write(FileSystemProtocol.PROTOCOL_VERSION_MAX);
            binaryWriter.Write(componentId);
            binaryWriter.Write((short)componentType);
            binaryWriter.Write(clientId);

            // Flushing pushes the bytes into the memory stream so that the caller's WriteTo sends
            // them.
            binaryWriter.Flush();
        }
    }
}
