using System;

namespace NORVOLOR.Mustang.PubSub.Topics
{
    /// <summary>
    /// Represents the sample transmitted between the publishers and the subscribers
    /// </summary>
    public interface ITopicSample
    {
        /// <summary>
        /// Gets the topic identifier.
        /// </summary>
        /// <value>
        /// The topic identifier.
        /// </value>
        Guid TopicId { get; }

        /// <summary>
        /// Gets or sets the arrived.
        /// </summary>
        /// <value>
        /// The arrived.
        /// </value>
        DateTime Arrived { get; set; }

        /// <summary>
        /// Gets the publication identifier. (implementied in the derived where it is showing meaning at this level
        /// </summary>
        /// <value>
        /// The publication identifier.
        /// </value>
        Guid PublicationId { get; }
    }

    /// <summary>
    /// Represents the sample transmitted between publishers and subscribers
    /// </summary>
    /// <typeparam name="TDataType">The type of the data managed by the sample.</typeparam>
    public interface ITopicSample<TDataType> : ITopicSample
    {
        /// <summary>
        /// Gets the topic.
        /// </summary>
        /// <value>
        /// The topic.
        /// </value>
        Topic<TDataType> Topic { get; }

        /// <summary>
        /// Gets the sample (or data).
        /// </summary>
        /// <value>
        /// The sample (or data).
        /// </value>
        TDataType Sample { get; }
    }
}
