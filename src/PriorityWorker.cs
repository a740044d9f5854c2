/*
 * Runs a supplied action repeatedly on a dedicated thread of chosen priority. After each run the
 * thread waits until Start() bumps the pulse counter or one second passes, and pulses that arrive
 * during a run merge into one further run. Stop only sets a flag, which is checked before each
 * run; the loop then passes Completed to ChangeNotifier.UseAction.
 */
using System;
using System.Threading;

namespace BrivaTia
{
    public class PriorityWorker : IStartable
    {
        private const int WaitTimeoutMilliseconds = 1000;
        private readonly ThreadPriority priority;
        /// <summary>
        /// Both counters change only under syncRoot and are only compared for equality, so uint
        /// wrap-around does no harm.
        /// </summary>
        private uint pulseCount;
        private uint handledCount;
        private readonly object syncRoot;
        private Thread thread;
        private Action work;

        public bool StopRequested { get; private set; }
        public bool IsStarted { get; private set; }

        public event Action Completed;

        public PriorityWorker(ThreadPriority threadPriority)
        {
            this.priority = threadPriority;
            this.syncRoot = new object();
        }

        public void Start(Action action)
        {
            this.work = action;
            this.thread = new Thread(new ThreadStart(this.Run));
            this.thread.Priority = priority;
            this.thread.Start();
            // IsStarted is set after Thread.Start, so the work may already be running while it
            // still reads false.
            this.IsStarted = true;
        }

        private void Run()
        {
            while (true)
            {
                if (StopRequested)
                    break;
                this.InvokeWork();
                this.WaitForPulse();
            }
            ChangeNotifier.UseAction(this.Completed);
        }

        private void InvokeWork()
        {
            this.work();
        }

        private void WaitForPulse()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.syncRoot, ref lockTaken);
                // Waits only if no pulse has arrived since the last one handled. For example, with
                // pulseCount 3 and handledCount 1 it skips the wait, sets handledCount to 3, and
                // runs the work once more.
                if (IsUpToDate())
                    Monitor.Wait(this.syncRoot, PriorityWorker.WaitTimeoutMilliseconds);
                this.MarkHandled();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(this.syncRoot);
            }
        }

        private void MarkHandled()
        {
            handledCount = pulseCount;
        }

        private bool IsUpToDate()
        {
            return pulseCount == handledCount;
        }

        public void Start()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.syncRoot, ref lockTaken);
                pulseCount++;
                Monitor.Pulse(this.syncRoot);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(this.syncRoot);
            }
        }

        public void Stop()
        {
            this.StopRequested = true;
        }
    }
}
