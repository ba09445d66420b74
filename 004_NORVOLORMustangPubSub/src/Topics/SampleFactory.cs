using System;
using System.Messaging;

namespace NORVOLOR.Mustang.PubSub.Topics
{
    /// <summary>
    /// Provides an abstraction over the formatting of<see cref= "ITopicSample"/> objects in and out of
    /// sequence of bytes for transport like formats such as XML or JSON.
    /// </summary>
    public static class SampleFactory
    {
        /// <summary>
        /// Creates a instance of a new sample of given publication id, topic, and sample data.
        /// </summary>
        /// <typeparam name="TSampleDataType">The type of the sample data type.</typeparam>
        /// <param name="publicationId">The publication identifier.</param>
        /// <param name="topic">The topic.</param>
        /// <param name="sampledata">The sampledata.</param>
        /// <returns>an ITopicSample containing the desired information</returns>
        public static ITopicSample CreateSample<TSampleDataType>(Guid publicationId, Topic<TSampleDataType> topic, TSampleDataType sampledata)
        {
            // The sample goes out through the non-generic interface, while the concrete
            // TopicSample keeps TDataType.
            return new TopicSample<TSampleDataType>(publicationId, topic, sampledata);
        }

        /// <summary>
        /// Creates the message.
        /// </summary>
        /// <typeparam name="TSampleDataType">The type of the sample data type.</typeparam>
        /// <param name="publicationId">The publication identifier.</param>
        /// <param name="topic">The topic.</param>
        /// <param name="sampledata">The sampledata.</param>
        /// <returns>a Message with a TopicSample bodt for direct sending on the queue</returns>
        public static Message CreateMessage<TSampleDataType>(Guid publicationId, Topic<TSampleDataType> topic, TSampleDataType sampledata)
        {
            // The formatter is typed to ITopicSample, so its Write accepts any TopicSample when
            // serializing the body. Receivers read it back with a formatter for the concrete
            // TopicSample type.
            return new Message(CreateSample(publicationId, topic, sampledata), new JsonMessageFormatter<ITopicSample>());
        }
    }
}
