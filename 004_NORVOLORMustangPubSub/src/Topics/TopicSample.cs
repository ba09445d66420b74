using Newtonsoft.Json;
using System;

namespace NORVOLOR.Mustang.PubSub.Topics
{
    /// <summary>
    /// The implementation of the <see cref="ITopicSample"/> used to transport the sample data between the publishers and subscribers
    /// </summary>
    /// <typeparam name="TDataType">The type of the data type.</typeparam>
    /// <seealso cref="NORVOLOR.Mustang.PubSub.Topics.ITopicSample{TDataType}" />
    public class TopicSample<TDataType> : ITopicSample<TDataType>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TopicSample{TDataType}"/> class.
        /// </summary>
        public TopicSample() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TopicSample{TDataType}"/> class.
        /// </summary>
        /// <param name="publicationId">The publication identifier.</param>
        /// <param name="topic">The topic.</param>
        /// <param name="sampledata">The sampledata.</param>
        public TopicSample(Guid publicationId, Topic<TDataType> topic, TDataType sampledata)
        {
            // Arrived stays default here; subscribers set it from the message's ArrivedTime.
            this.PublicationId = publicationId;
            this.Topic = topic;
            this.Sample = sampledata;
        }

        /// <summary>
        /// Gets or sets the topic materialized as generic
        /// </summary>
        [JsonRequired]
        public Topic<TDataType> Topic { get; set; }

        /// <summary>
        /// Gets or sets the sample data
        /// </summary>
        /// <value>
        /// The sample.
        /// </value>
        [JsonRequired]
        public TDataType Sample { get; set; }

        /// <summary>
        /// Gets or sets the PublicationId isGuid
        /// </summary>
        /// <value>
        /// The publication identifier.
        /// </value>
        [JsonRequired]
        public Guid PublicationId { get; set; }

        /// <summary>
        /// Gets or sets the time the sample arrived.
        /// </summary>
        public DateTime Arrived { get; set; }

        /// <summary>
        /// Gets the topic identifier.
        /// </summary>
        public Guid TopicId
        {
            get
            {
                // This throws when Topic is null. JsonRequired on Topic rejects a missing or null
                // value at deserialization with a JsonException, which the history replay catches.
                return this.Topic.TopicId;
            }
        }
    }
}
