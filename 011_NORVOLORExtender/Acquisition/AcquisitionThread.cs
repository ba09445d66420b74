using System;
using System.Threading;

namespace NORVOLOR.Extender.Acquisition
{
    /// <summary>
    /// The thread a controller's acquisition runs on, with the signal that stops it.
    /// </summary>
    internal sealed class AcquisitionThread
    {
        private readonly object syncLock = new object();
        private Thread thread;
        private ManualResetEvent stop;

        /// <summary>
        /// Runs an acquisition on a new thread.
        /// </summary>
        /// <param name="name">The thread's name.</param>
        /// <param name="run">The acquisition, given the signal that stops it.</param>
        public void Start(string name, Action<WaitHandle> run)
        {
            lock (syncLock)
            {
                var stopSignal = new ManualResetEvent(false);
                stop = stopSignal;
                thread = new Thread(() => run(stopSignal)) { IsBackground = true, Name = name };
                thread.Start();
            }
        }

        /// <summary>
        /// Stops the acquisition, if one runs, and waits for it to end (unless called from it).
        /// </summary>
        public void Stop()
        {
            Thread running;
            lock (syncLock)
            {
                running = thread;
                stop?.Set();
            }

            if (running != null && running != Thread.CurrentThread)
            {
                running.Join();
            }
        }
    }
}
