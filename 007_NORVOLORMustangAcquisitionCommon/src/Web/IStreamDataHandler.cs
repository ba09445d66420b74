namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Web
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides a mechanism to send and receive data streams for a specific consumer,
    /// typically an WCF client.
    /// </summary>
    public interface IStreamDataHandler<T>
    {
        /// <summary>
        /// Invoked to provide data to the consumer.
        /// </summary>
        /// <returns>True if the was successfully posted to the consumer, false otherwise.</returns>
        bool Post(T item);

        /// <summary>
        /// Invoked to provide raw data to the consumer.
        /// </summary>
        /// <param name="data">The data buffer.</param>
        /// <param name="offset">The data offset.</param>
        /// <param name="length">The data length.</param>
        /// <returns>True if the was successfully posted to the consumer, false otherwise.</returns>
        bool PostRawData(byte[] data, int offset, int length);

        /// <summary>
        /// Asynchronously sends new data to the consumer.
        /// </summary>
        /// <returns>A task providing the result of the send operation as true on success, false otherwise. </returns>
        Task<bool> SendAsync(T item);

        /// <summary>
        /// An event that is raised when new data becomes available to publish to consumers.
        /// </summary>
        event EventHandler<StreamDataEventArgs<T>> NewStreamData;

        /// <summary>
        /// An event that is raised when the consumer has closed the channel for data communication.
        /// </summary>
        event EventHandler ClientClosed;

        /// <summary>
        /// Invoked to close the data communication channel.
        /// </summary>
        void Close();

        /// <summary>
        /// Gets or sets the channel state object.
        /// </summary>
        object State { get; set; }
    }
}
