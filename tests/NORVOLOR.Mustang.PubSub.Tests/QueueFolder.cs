using System;
using System.Collections.Concurrent;
using System.IO;
using NORVOLOR.Mustang.PubSub.Topics;
using Xunit;

// The queues' base folder is one setting of the process: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORVOLOR.Mustang.PubSub.Tests
{
    /// <summary>
    /// Gives each test its own, fresh folder of message queues, deleted after the test.
    /// </summary>
    public abstract class QueueFolder : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "PubSubTests-" + Guid.NewGuid().ToString("N"));

        protected QueueFolder()
        {
            Environment.SetEnvironmentVariable("MESSAGE_QUEUES_DIR", this.folder);
        }

        protected static string NewDomain()
        {
            return "domain " + Guid.NewGuid();
        }

        protected static ITopicSample<T> Next<T>(BlockingCollection<ITopicSample<T>> arrived)
        {
            Assert.True(arrived.TryTake(out var sample, TimeSpan.FromSeconds(10)), "no sample arrived");
            return sample;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MESSAGE_QUEUES_DIR", null);
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }
    }
}
