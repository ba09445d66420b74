/*
 * Checks rules of the publish/subscribe layer. Topic names ignore case, and a topic's history
 * queue keeps only its last sample, which it serves only to subscribers of the same value type.
 * Disposing a participant removes its subscription queues. Base32 decoding and the JSON formatter
 * reject input they cannot handle. Each test runs on a fresh domain and queue folder from
 * QueueFolder.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Messaging;
using NORVOLOR.Mustang.PubSub.Domain;
using NORVOLOR.Mustang.PubSub.Topics;
using NORVOLOR.Mustang.PubSub.Utility;
using Xunit;

namespace NORVOLOR.Mustang.PubSub.Tests
{
    public class PubSubRuleTests : QueueFolder
    {
        [Fact]
        public void TopicNamesMeetWhateverTheirCase()
        {
            using (var participant = DomainParticipant.CreateParticipant(NewDomain()))
            {
                var publisher = participant.GetPublisher<int>("Counts");
                publisher.Publish(1);
                var arrived = new BlockingCollection<ITopicSample<int>>();
                // "Counts" and "COUNTS" are the same topic: the sample published before
                // subscribing arrives first from the history, then the one published after.
                participant.GetSubscriber<int>("COUNTS").SampleArrived += (s, e) => arrived.Add(e);

                publisher.Publish(2);

                Assert.Equal(1, Next(arrived).Sample);
                Assert.Equal(2, Next(arrived).Sample);
            }
        }

        [Fact]
        public void TheHistoryKeepsOnlyTheLastSample()
        {
            using (var participant = DomainParticipant.CreateParticipant(NewDomain()))
            {
                participant.GetSubscriber<string>("state").SampleArrived += (s, e) => { };
                var publisher = participant.GetPublisher<string>("state");

                publisher.Publish("idle");
                publisher.Publish("busy");

                // The history queue is found by its name prefix among the local machine's private
                // queues. Single throws unless exactly one exists.
                var history = MessageQueue.GetPrivateQueuesByMachine(".").Single(q => q.QueueName.StartsWith(@"private$\NORVOLOR_h_", StringComparison.OrdinalIgnoreCase));
                // Reading the bodies needs the JSON formatter for the concrete sample type. After
                // two publishes the queue holds one message, the later one.
                history.Formatter = new JsonMessageFormatter<TopicSample<string>>();
                var message = Assert.Single(history.GetAllMessages());
                Assert.Equal("busy", ((ITopicSample<string>)message.Body).Sample);
            }
        }

        [Fact]
        public void ASubscriberOfAnotherTypeGetsNothingFromTheTopicsHistory()
        {
            using (var participant = DomainParticipant.CreateParticipant(NewDomain()))
            {
                participant.GetPublisher<int>("counts").Publish(1);
                var arrived = new BlockingCollection<ITopicSample<string>>();

                // The history holds an int sample, so a string subscriber to the same topic name
                // gets none of it.
                participant.GetSubscriber<string>("counts").SampleArrived += (s, e) => arrived.Add(e);

                Assert.Empty(arrived);
            }
        }

        [Fact]
        public void DisposingTheParticipantRemovesItsSubscriptionQueues()
        {
            var participant = DomainParticipant.CreateParticipant(NewDomain());
            var topic = participant.GetSubscriber<int>("counts").MyTopic;

            participant.Dispose();

            // GetSubscribers can still be called on the disposed participant and finds no queue
            // for the topic.
            Assert.Empty(participant.GetSubscribers(topic));
        }

        [Fact]
        public void Base32RejectsForeignCharactersAndTooShortText()
        {
            // "1" is outside the Base32 alphabet, and a single character carries only 5 bits, too
            // few for one byte.
            Assert.Throws<ArgumentException>(() => Utilities.Base32Decode("mzxw1"));
            Assert.Throws<ArgumentException>(() => Utilities.Base32Decode("m"));
        }

        [Fact]
        public void JsonMessageFormatterTakesOnlyItsTypeAndReadsOnlyAWrittenBody()
        {
            var formatter = new JsonMessageFormatter<ITopicSample>();
            var message = new Message("text", formatter);

            // Write refuses a body that is not an ITopicSample, and CanRead stays false until
            // Write has put a sample into the message.
            Assert.Throws<ArgumentException>(() => formatter.Write(message, "text"));
            Assert.False(formatter.CanRead(message));

            formatter.Write(message, SampleFactory.CreateSample(Guid.NewGuid(), new Topic<int>("counts"), 1));

            Assert.True(formatter.CanRead(message));
        }
    }
}
