/*
 * Runs a supplied action on thread-pool threads each time an auto-reset event is set or one second
 * passes. Each registered wait fires a single callback, and OnSignaled registers the next wait
 * after the work returns. After Stop, the next callback passes Completed to
 * ChangeNotifier.UseAction and registers nothing further.
 */
using System;
using System.Threading;

namespace BrivaTia
{
    public class SignalWorker : IStartable
    {
        const int TimeoutMilliseconds = 1000;
        private Action work;
        private readonly AutoResetEvent signal;
        public bool StopRequested { get; private set; }
        public bool IsStarted { get; private set; }

        public event Action Completed;

        public SignalWorker()
        {
            // Because the event starts signaled, the first registered wait fires at once.
            this.signal = new AutoResetEvent(initialState: true);
        }

        public void Start(Action action)
        {
            work = action;
            ThreadPool.RegisterWaitForSingleObject(this.signal, new WaitOrTimerCallback(this.OnSignaled), null, SignalWorker.TimeoutMilliseconds, true);
            // IsStarted becomes true as soon as the wait is registered.
            this.IsStarted = true;
        }

        private void OnSignaled(object state, bool timedOut)
        {
            if (!this.StopRequested)
                this.work();
            else
            {
                ChangeNotifier.UseAction(this.Completed);
                return;
            }
            ThreadPool.RegisterWaitForSingleObject(this.signal, new WaitOrTimerCallback(this.OnSignaled), null, SignalWorker.TimeoutMilliseconds, true);
        }

        public void Start()
        {
            // Several Sets before a callback collapse into one run, since the auto-reset event
            // stays set only until one wait consumes it.
            this.signal.Set();
        }

        public void Stop()
        {
            this.StopRequested = true;
        }
    }
}
