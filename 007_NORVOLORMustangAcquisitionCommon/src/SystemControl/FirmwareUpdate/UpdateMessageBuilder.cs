using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.FirmwareUpdate
{
    /// <summary>
    /// Class to build UpdateMessage instances for a given device protocol version.
    /// </summary>
    public class UpdateMessageBuilder
    {  
        /// <summary>
        /// Backing field for the singleton instance.
        /// </summary>
        private static UpdateMessageBuilder defaultInstance;

        /// <summary>
        /// Backing field for the device protocol version.
        /// </summary>
        private readonly UpdateProtocolVersion protocolVersion;

        /// <summary>
        /// Private constructor used for the static factory methods.
        /// </summary>
        /// <param name="protocolVersion">The version of the device protocol.</param>
        private UpdateMessageBuilder(UpdateProtocolVersion protocolVersion)
        {
            this.protocolVersion = protocolVersion;
        }

        /// <summary>
        /// Static property with a singleton instance configured for the latest version of the protocol.
        /// </summary>
        public static UpdateMessageBuilder WithLatest
        {
            get
            {
                // The lazy creation is not locked, so two threads may each build an instance; both
                // hold the same protocol version.
                if (defaultInstance == null)
                {
                    // Latest is read only once, so later reads of WithLatest keep the version
                    // chosen at first use.
                    defaultInstance = new UpdateMessageBuilder(UpdateProtocolVersionProvider.Latest);
                }

                return defaultInstance;
            }
        }

        /// <summary>
        /// Creates an instance with the provided device protocol version.
        /// </summary>
        /// <param name="protocolVersion">The version of the device protocol.</param>
        /// <returns>A builder instance.</returns>
        public static UpdateMessageBuilder WithVersion(UpdateProtocolVersion protocolVersion)
        {
            return new UpdateMessageBuilder(protocolVersion);
        }

        /// <summary>
        /// Builds the "Connect" message.
        /// </summary>
        /// <returns>An instance of <see cref="UpdateMessage"/>.</returns>
        public UpdateMessage BuildConnect()
        {
            return new UpdateMessage(this.protocolVersion, UpdateCommand.Connect);
        }

        /// <summary>
        /// Builds the "Preview" message.
        /// </summary>
        /// <param name="rpmFileServerIp">The IP address of the update server.</param>
        /// <param name="rpmFileServerPort">The port of the update server.</param>
        /// <returns>An instance of <see cref="UpdateMessage"/>.</returns>
        public UpdateMessage BuildPreview(IPAddress rpmFileServerIp, int rpmFileServerPort)
        {
            string ipAddress = this.FormatIpAddress(rpmFileServerIp, rpmFileServerPort, string.Empty);
            return new UpdateMessage(this.protocolVersion, UpdateCommand.Preview, ipAddress);
        }

        /// <summary>
        /// Builds the "Update" message.
        /// </summary>
        /// <param name="rpmFileServerIp">The IP address of the update server.</param>
        /// <param name="rpmFileServerPort">The port of the update server.</param>
        /// <param name="buildVersionDate">The expected version number of the build that the message in intended to update to.</param>
        /// <returns>An instance of <see cref="UpdateMessage"/>.</returns>
        public UpdateMessage BuildUpdate(IPAddress rpmFileServerIp, int rpmFileServerPort, DateTime buildVersionDate)
        {
            string ipAddress = this.FormatIpAddress(rpmFileServerIp, rpmFileServerPort, string.Empty);
            // Before Release40 the format is null, and DateTime.ToString with a null format falls
            // back to the general format.
            string buildVersion = buildVersionDate.ToString(
                UpdateProtocolVersionProvider.BuildVersionFormat(this.protocolVersion),
                CultureInfo.InvariantCulture);
            return new UpdateMessage(this.protocolVersion, UpdateCommand.Update, ipAddress, buildVersion);
        }

        /// <summary>
        /// Builds the "Succeed" message.
        /// </summary>
        /// <returns>An instance of <see cref="UpdateMessage"/>.</returns>
        public UpdateMessage BuildSucceed()
        {
            return new UpdateMessage(this.protocolVersion, UpdateCommand.Succeeded);
        }

        /// <summary>
        /// Builds the "Failure" message.
        /// </summary>
        /// <param name="reason">A reason for the failure.</param>
        /// <returns>An instance of <see cref="UpdateMessage"/>.</returns>
        public UpdateMessage BuildFailed(string reason)
        {
            return new UpdateMessage(this.protocolVersion, UpdateCommand.Failed, reason);
        }

        /// <summary>
        /// Builds the "ProgressUpdate" message.
        /// </summary>
        /// <param name="message">A message for the current state of the update.</param>
        /// <returns>An instance of <see cref="UpdateMessage"/>.</returns>
        public UpdateMessage BuildProgressUpdate(string message)
        {
            return new UpdateMessage(this.protocolVersion, UpdateCommand.ProgressUpdate, message);
        }

        /// <summary>
        /// Formats the provided IP address to be used in the device update protocol.
        /// </summary>
        /// <param name="address">The IP address to be formatted.</param>
        /// <param name="port">A port number to be appended to the IP address.</param>
        /// <param name="segment">Link structure path leading to the build to be updated, not
        /// including the IP address and port.</param>
        /// <returns>A string containing the IP address formatted for the device update
        /// protocol.</returns>
        private string FormatIpAddress(IPAddress address, int port, string segment)
        {
            string ipAddress = string.Empty;
            // IPv6 literals need brackets so the colons in the address are not taken for the port
            // separator.
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                string strAddress = address.ToString();
                // ScopeId throws SocketException for IPv4, so it is read only inside the IPv6
                // branch.
                long scopeId = address.ScopeId;
                if (this.protocolVersion == UpdateProtocolVersion.Release34)
                {
                    // Release 3.4 and earlier versions operate with a single eth0 interface only,
                    // so we need to replace the actual scope id with "eth0"
                    strAddress = strAddress.Replace("%" + scopeId, "%eth0");
                }
                else
                {
                    // Remove the scope id for later versions of the device protocol
                    strAddress = strAddress.Replace("%" + scopeId, string.Empty);
                }

                ipAddress = "[" + strAddress + "]";
            }
            else
            {
                ipAddress = address.ToString();
            }

            ipAddress = ipAddress + ":" + port + "/" + segment;
            // TrimEnd removes every trailing slash, not only the one added here.
            if (ipAddress.LastIndexOf('/') == ipAddress.Length - 1)
            {
                ipAddress = ipAddress.TrimEnd('/');
            }

            return ipAddress;
        }
    }
}
