using NORVOLOR.Mustang.PubSub.Domain;
using NORVOLOR.Mustang.PubSub.Topics;
using System;

namespace NORVOLOR.Mustang.PubSub.Publish
{
    /// <summary>
    /// A basic publisher interface
    /// </summary>
    public interface IPublisher : IDisposable
    {
        /// <summary>
        /// Gets the domain associated with this instance of publisher
        /// </summary>
        /// <value>
        /// The domain.
        /// </value>
        DomainParticipant Domain { get; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        Guid Id { get; }
    }

    /// <summary>
    /// Represents a actor that can publish data to subscribers who express interest in the topic of the sample data.
    /// </summary>
    /// <typeparam name="TDataType">The type of data in the topic sample.</typeparam>
    public interface IPublisher<TDataType> : IPublisher, IDisposable
    {
        /// <summary>
        /// Gets the topic the publisher is associted with.
        /// </summary>
        /// <value>
        /// The topic.
        /// </value>
        Topic<TDataType> MyTopic { get; }

        /// <summary>
        /// Publishes the specified data.
        /// </summary>
        /// <param name="data">The data of the sample to be published.</param>
        void Publish(TDataType data);
    }
}
