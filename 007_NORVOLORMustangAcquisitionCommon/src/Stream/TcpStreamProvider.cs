/*
 * Opens a new TCP connection to a fixed endpoint each time a stream is requested. If a negotiator
 * was supplied, it runs on the fresh stream before the stream is handed back.
 */
using log4net;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream
{
	public class TcpStreamProvider : IStreamProvider
	{
		#region Construction

		/// <summary>
		/// The endpoint is required. A null negotiator is allowed and means no handshake is
		/// performed.
		/// </summary>
		public TcpStreamProvider(IPEndPoint ipEndPoint, Negotiator negotiatorDelegate) {
			log.Debug("[TcpStreamProvider] Creating");

			if (ipEndPoint == null) {
				throw new ArgumentNullException("ipEndPoint");
			}

			this.IPEndPoint = ipEndPoint;
			this.NegotiatorDelegate = negotiatorDelegate;
		}

		public TcpStreamProvider(IPEndPoint ipEndPoint)
		: this(ipEndPoint, null) {
		}

		#endregion

		#region Properties

		private IPEndPoint IPEndPoint { get; set; }

		private Negotiator NegotiatorDelegate { get; set; }

		#endregion

		#region Implementation methods

		#region IStreamProvider implementation

		public System.IO.Stream GetStream() {
			// The client is created for the endpoint's address family, so both IPv4 and IPv6
			// endpoints connect. Connection errors and negotiator exceptions propagate to the
			// caller.
			var tcpClient = new TcpClient(this.IPEndPoint.AddressFamily);
			tcpClient.Connect(this.IPEndPoint);

			var stream = tcpClient.GetStream();

			if (this.NegotiatorDelegate != null) {
				this.NegotiatorDelegate(stream);
			}

			return stream;
		}


		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

		#endregion
	}
}
