using NORVOLOR.Mustang.PubSub.Domain;
using NORVOLOR.Mustang.PubSub.Topics;
using System;

namespace NORVOLOR.Mustang.PubSub.Subscribe
{
    /// <summary>
    /// A basic subscriber interface
    /// </summary>
    public interface ISubscriber : IDisposable
    {
        /// <summary>
        /// Gets the domain associated with this instance of subscriber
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
        long Id { get; }
    }

    /// <summary>
    /// Represents an entity that can request and receive data associated with a particular topic.
    /// </summary>
    /// <typeparam name="TDataType">The type of the sample data.</typeparam>
    public interface ISubscriber<TDataType> : ISubscriber, IDisposable
    {
        /// <summary>
        /// Gets the topic.
        /// </summary>
        /// <value>
        /// The topic.
        /// </value>
        Topic<TDataType> MyTopic { get; }

        /// <summary>
        /// Subscribe on a single data point of information (a <see langword="sample" />), which is
        /// defined by a specified sample type and a <see langword="topic" />.
        /// </summary>
        event EventHandler<ITopicSample<TDataType>> SampleArrived;
    }
}
