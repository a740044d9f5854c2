using System;
using System.Threading;

namespace BrivaTia
{
    internal class ThreadWorker : IStartable
    {
        public AutoResetEvent WakeEvent { get; private set; }
        public Thread WorkerThread { get; private set; }

        /// <summary>
        /// Both Start overloads do nothing, so this worker never runs work, never raises Completed and
        /// never sets IsStarted.
        /// </summary>
        public void Start(Action action)
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
            this.StopRequested = true;
        }

        public bool StopRequested { get; private set; }

        public bool IsStarted { get; private set; }

        public uint IntervalTicks { get; set; }

        public uint DelayTicks { get; set; }

        public object Tag { get; private set; }

        public event Action Completed;
    }
}
