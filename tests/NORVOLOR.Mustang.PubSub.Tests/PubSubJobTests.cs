/*
 * Exercises the message-queue publish/subscribe layer. A DomainParticipant, one per domain name,
 * hands out typed publishers and subscribers by topic name; a publish reaches the topic's
 * subscriber queues, and subscribers raise SampleArrived. Each test uses a fresh domain and,
 * through QueueFolder, a fresh queue folder, and waits with Next, up to ten seconds, for samples
 * to arrive. The Base32 codec, the queue cleanup in Utilities and the JSON message formatter are
 * checked directly.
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
    public class PubSubJobTests : QueueFolder
    {
        [Fact]
        public void AParticipantIsCreatedOnceADomain()
        {
            var domain = NewDomain();

            var participant = DomainParticipant.CreateParticipant(domain);

            // CreateParticipant returns the same instance for the same domain name. Its DomainId
            // is the Base32 form of that name, and another domain gets another DomainGuid.
            Assert.Same(participant, DomainParticipant.CreateParticipant(domain));
            Assert.Equal(domain, Utilities.Base32Decode(participant.DomainId));
            Assert.NotEqual(participant.DomainGuid, DomainParticipant.CreateParticipant(NewDomain()).DomainGuid);
        }

        [Fact]
        public void APublishedSampleReachesTheSubscriber()
        {
            using (var participant = DomainParticipant.CreateParticipant(NewDomain()))
            {
                var arrived = new BlockingCollection<ITopicSample<int>>();
                participant.GetSubscriber<int>("counts").SampleArrived += (s, e) => arrived.Add(e);
                var publisher = participant.GetPublisher<int>("counts");

                publisher.Publish(42);

                var sample = Next(arrived);
                Assert.Equal(42, sample.Sample);
                // The sample carries the publisher's Id as PublicationId and a non-default Arrived
                // time.
                Assert.Equal(publisher.Id, sample.PublicationId);
                Assert.NotEqual(default(DateTime), sample.Arrived);
            }
        }

        [Fact]
        public void ANewSubscriberFirstGetsTheLastPublishedValue()
        {
            using (var participant = DomainParticipant.CreateParticipant(NewDomain()))
            {
                var publisher = participant.GetPublisher<string>("state");
                publisher.Publish("idle");
                publisher.Publish("busy");
                var arrived = new BlockingCollection<ITopicSample<string>>();

                // The subscriber is created after both publishes, yet it receives "busy": the
                // topic keeps only its last sample and hands it to a new subscriber once, and
                // "idle" is never delivered.
                participant.GetSubscriber<string>("state").SampleArrived += (s, e) => arrived.Add(e);

                Assert.Equal("busy", Next(arrived).Sample);
                Assert.Empty(arrived);
            }
        }

        [Fact]
        public void IgnoreSelfDropsTheParticipantsOwnSamples()
        {
            using (var participant = DomainParticipant.CreateParticipant(NewDomain()))
            {
                // With IgnoreSelf on, the participant's own publish of 1 is dropped. A message
                // sent straight to each subscriber queue with a new Guid as publication id is
                // delivered, so the first sample to arrive is the stranger's.
                participant.IgnoreSelf = true;
                var arrived = new BlockingCollection<ITopicSample<int>>();
                participant.GetSubscriber<int>("counts").SampleArrived += (s, e) => arrived.Add(e);
                var publisher = participant.GetPublisher<int>("counts");

                publisher.Publish(1);
                var stranger = Guid.NewGuid();
                // GetSubscribers returns the queues subscribed to the topic, so sending to each of
                // them imitates a publisher in another participant.
                foreach (var queue in participant.GetSubscribers(publisher.MyTopic))
                {
                    queue.Send(SampleFactory.CreateMessage(stranger, publisher.MyTopic, 2));
                }

                Assert.Equal(stranger, Next(arrived).PublicationId);
            }
        }

        [Fact]
        public void GetSubscribersListsTheTopicsQueuesInTheDomain()
        {
            using (var participant = DomainParticipant.CreateParticipant(NewDomain()))
            using (var other = DomainParticipant.CreateParticipant(NewDomain()))
            {
                var subscriber = participant.GetSubscriber<int>("counts");
                participant.GetSubscriber<int>("errors");
                participant.GetSubscriber<string>("counts");
                other.GetSubscriber<int>("counts");

                // Just one queue matches, because "errors", the string-typed "counts" and the
                // other domain's "counts" each get a queue of their own.
                var queue = Assert.Single(participant.GetSubscribers(subscriber.MyTopic));
                // The queue name ends with a fixed prefix followed by the subscriber Id in
                // lowercase hexadecimal, compared ignoring case.
                Assert.EndsWith(FormattableString.Invariant($"NORVOLOR_{subscriber.Id:x}"), queue.QueueName, StringComparison.OrdinalIgnoreCase);
            }
        }

        [Fact]
        public void DeleteMessageQueuesRemovesThisLibrarysQueuesOrAll()
        {
            using (var participant = DomainParticipant.CreateParticipant(NewDomain()))
            {
                var subscriber = participant.GetSubscriber<int>("counts");
                // A private queue the library did not create, used to tell the two kinds of
                // cleanup apart.
                MessageQueue.Create(@".\Private$\other").Dispose();

                // With false, only the library's queues are deleted, so the subscriber's queue
                // goes and "other" stays. With true, "other" is deleted as well.
                Utilities.DeleteMessageQueues(false);

                Assert.Empty(participant.GetSubscribers(subscriber.MyTopic));
                Assert.True(MessageQueue.Exists(@".\Private$\other"));

                Utilities.DeleteMessageQueues(true);

                Assert.False(MessageQueue.Exists(@".\Private$\other"));
            }
        }

        [Fact]
        public void Base32EncodesAndDecodes()
        {
            var encoded = Utilities.Base32Encode("foobar");

            // The encoding uses lowercase letters with no padding, and decoding returns the
            // original text.
            Assert.Equal("mzxw6ytboi", encoded);
            Assert.Equal("foobar", Utilities.Base32Decode(encoded));
        }

        [Fact]
        public void JsonMessageFormatterWritesAndReadsASample()
        {
            var formatter = new JsonMessageFormatter<ITopicSample>();
            var publication = Guid.NewGuid();
            var sample = SampleFactory.CreateSample(publication, new Topic<double>("Voltage"), 1.5);
            var message = new Message(sample, formatter);

            // Write serialises the sample into the message body, which Read then parses.
            formatter.Write(message, sample);
            // A formatter for the concrete TopicSample<double> reads what the interface-typed
            // formatter wrote, so the JSON carries enough to rebuild the sample, including the
            // topic's value type.
            var read = Assert.IsType<TopicSample<double>>(new JsonMessageFormatter<TopicSample<double>>().Read(message));

            Assert.Equal(1.5, read.Sample);
            Assert.Equal(publication, read.PublicationId);
            Assert.Equal(sample.TopicId, read.TopicId);
            Assert.Equal(typeof(double), read.Topic.TopicType);
        }
    }
}
