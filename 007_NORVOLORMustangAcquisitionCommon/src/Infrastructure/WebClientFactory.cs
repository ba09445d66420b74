namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure.WebChannel;

    /// <summary>
    /// Json Service Channel base on standard WCF WebHttp Binding (for Post / Get REST).
    /// </summary>
    /// <typeparam name="TChannel">
    /// The type of channel to open
    /// </typeparam>
    public class WebClientFactory<TChannel> : IWebChannelFactory<TChannel>, IDisposable
    {
        /// <summary>
        /// Open a channel of type <typeparamref name="TChannel"/> at <see cref="Uri"/>.
        /// </summary>
        /// <param name="uri">
        /// The Service URI.
        /// </param>
        public WebClientFactory(Uri uri)
        {
            var binding = new WebHttpBinding();
            // With the raw mapping, response bodies reach the endpoint's JSON behaviour untouched.
            binding.ContentTypeMapper = new MyRawMapper();
            binding.UseDefaultWebProxy = true;
            // That is 1048576 bytes, 1 MiB. WCF rejects any larger response.
            binding.MaxReceivedMessageSize = 1048576;

            this.channelFactory = new ChannelFactory<TChannel>(binding, new EndpointAddress(uri));
            var serializer = new NewtonsoftJsonBehavior() { FaultExceptionEnabled = true, HelpEnabled = true };
            this.channelFactory.Endpoint.Behaviors.Add(serializer);
        }

        /// <summary>
        /// Create a channel of type <typeparamref name="TChannel"/>.
        /// </summary>
        /// <returns>
        /// A connected service of <typeparamref name="TChannel"/> (see <see cref="WebClientFactory{TChannel}"/>).
        /// </returns>
        public TChannel CreateChannel()
        {
            // The channel is opened before it is returned, so connection failures surface here
            // rather than on the first call.
            var channel = this.channelFactory.CreateChannel();
            ((IClientChannel)channel).Open();
            return channel;
        }

        /// <summary>
        /// Disposes the client factory.
        /// </summary>
        /// <param name="disposing">
        /// indicates if we are disposing.
        /// </param>
        private void Dispose(bool disposing)
        {
            // Errors during teardown are swallowed so Dispose never throws. The field is then
            // cleared, so a second Dispose does nothing.
            if (disposing && (this.channelFactory != null))
            {
                // If web request has timed out Abort the channel factory before disposal is better than a channel abort.
                try
                {
                    this.channelFactory.Abort();
                    ((IDisposable)this.channelFactory).Dispose();
                }
                catch
                {
                }

                this.channelFactory = null;
            }
        }

        private ChannelFactory<TChannel> channelFactory;

        #region Disposable Methods

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
