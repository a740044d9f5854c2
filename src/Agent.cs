/*
 * Runs a background pass that watches a set of source data objects for rising version numbers and,
 * once they are stable, hands the changed ones to a derived class through ProcessChanged.
 * AddSource registers the agent with each source, and a source that changes calls Signal to wake
 * the worker. Each pass snapshots the source map under _sync, reads versions without the lock, and
 * swaps the new versions in only if the source set did not change in the meantime. An exception on
 * the worker is stored and rethrown, wrapped, by the members that call EnsureNoErrorInThread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BrivaTia
{
	public abstract class Agent : IRefreshable
	{
		/// <summary>
		/// Attaching makes this agent the writer of its output, and a DataObject output rejects a
		/// second agent. A null argument skips the attach.
		/// </summary>
		protected Agent(IProcessor sound)
		{
			_sound = sound;
			if (sound != null)
			{
				_sound.Attach(this);
			}
		}
		
        internal IEnumerable<IProcessor> Sources
        {
            get { return _sessions.Keys; }
        }
		
        internal IProcessor Source
        {
            get { return _sound; }
        }
		
		#region Agent Management

        /// <summary>
        /// Last applied version per source. A value of -1 marks a source that has not been seen
        /// yet, so any version it reports (0 or more for the states shown) counts as newer.
        /// </summary>
        Dictionary<IProcessor, long> _sessions = new Dictionary<IProcessor, long>();
        /// <summary>
        /// Snapshot taken under _sync at the start of each pass, so sources can be added or removed
        /// while versions are read without the lock.
        /// </summary>
        readonly Dictionary<IProcessor, long> _copy = new Dictionary<IProcessor, long>();
        /// <summary>
        /// Versions read in the current pass. When the pass is applied this map is swapped with
        /// _sessions, and the old map becomes the scratch map for the next pass.
        /// </summary>
        Dictionary<IProcessor, long> _newSessions = new Dictionary<IProcessor, long>();
        readonly List<IProcessor> _updatedSessions = new List<IProcessor>();
        /// <summary>
        /// A negative value applies changes at once. Zero or more makes each pass sleep that long
        /// and re-check before applying.
        /// </summary>
        int _sleepMilliseconds = -1;

        readonly object _sync = new object();
        IProcessor _sound;
        bool _terminated;
        /// <summary>
        /// Set by Signal and Refresh and cleared only when a pass is applied. It is written by
        /// signalling threads and read by the pass.
        /// </summary>
        volatile bool _restart;
        Exception _error;
        /// <summary>
        /// Source count at the last applied pass. A mismatch makes the next pass call Begin on the
        /// output.
        /// </summary>
        int _appliedSessionCount;
        ThreadPriority _requestedPriority = ThreadPriority.Normal;
        IStartable _executor = new ThreadWorker();

        /// <summary>
        /// Leaves _sound null, and RunStep dereferences it, so SetSource must supply an output
        /// before a pass runs.
        /// </summary>
        protected Agent(bool useRemoteInterfaceClass)
        {
        }

        /// <summary>
        /// Called after a pass is applied, outside _sync, with the sources whose version rose. The
        /// list is cleared and reused by the next pass.
        /// </summary>
        protected abstract void ProcessChanged(IList<IProcessor> changedSources);

        protected abstract void Work();

        /// <summary>
        /// Turns true once a restart was signalled or a stop was requested, so long-running derived
        /// code can leave early.
        /// </summary>
        protected bool IsStopping
        {
            get
            {
                EnsureNoErrorInThread();
                if (_restart)
                {
                    return true;
                }
                return _executor.StopRequested;
            }
        }

        /// <summary>
        /// Returns the status of this Agent.
        /// </summary>
        public AgentStatus Status
        {
            get
            {
                // Idle until started, Running until a stop is requested, Stopped until the
                // Completed callback has run, and Halted after that.
                EnsureNoErrorInThread();
                if (!_executor.IsStarted)
                {
                    return AgentStatus.Idle;
                }
                if (!_executor.StopRequested)
                {
                    return AgentStatus.Running;
                }
                if (!_terminated)
                {
                    return AgentStatus.Stopped;
                }
                return AgentStatus.Halted;
            }
        }

        /// <summary>
        /// Drops this agent from every source so they no longer signal it, then stops the worker,
        /// runs Work on the calling thread and restarts the worker. All of this happens under
        /// _sync, so Signal, AddSource and RemoveSource wait; the sources stay in _sessions.
        /// </summary>
        public void Refresh()
        {
            EnsureNoErrorInThread();
            lock (_sync)
            {
                _restart = true;
                foreach (var src in _sessions.Keys)
                {
                    src.Self.RemoveAgent(this);
                }
                _executor.Stop();
                Work();
                _executor.Start();
            }
        }

        /// <summary>
        /// Specifies the thread priority this Agent shall use.
        /// </summary>
        public ThreadPriority Priority
        {
            get
            {
                return _requestedPriority;
            }

            set
            {
                // Only allowed while Idle, because InitRunner reads the priority once, when it
                // builds the worker.
                if (Status != AgentStatus.Idle)
                {
                    throw new AgentException("Cannot set Priority on already started agent.");
                }
                _requestedPriority = value;
            }
        }

        /// <summary>
        /// Sets the interval in milliseconds the agent sleeps before testing its sources for changes.
        /// </summary>
        /// <param name="milliseconds">interval in milliseconds</param>
        protected void SetPollInterval(int milliseconds)
        {
            EnsureNoErrorInThread();
            _sleepMilliseconds = milliseconds;
        }
		
        protected void SetSource(IProcessor sound)
        {
            EnsureNoErrorInThread();
            // Replaces the reference only; unlike the constructor, it does not Attach to the new
            // output.
            _sound = sound;
        }
		
        /// <summary>
        /// Uses a signal-driven worker at Normal priority and a priority worker otherwise, and runs
        /// RunAgentInternal as each pass.
        /// </summary>
        protected void InitRunner()
        {
            if (_requestedPriority == ThreadPriority.Normal)
            {
                _executor = new SignalWorker();
            }
            else
            {
                _executor = new PriorityWorker(_requestedPriority);
            }
            _executor.Start(new Action(RunAgentInternal));
            _executor.Completed += new Action(OnAgentThreadStopped);
        }

        /// <summary>
        /// Called by sources on a state change and by AddSource and RemoveSource. It marks a
        /// restart, which makes IsStopping true, and asks the worker for another pass.
        /// </summary>
        internal void Signal()
        {
            EnsureNoErrorInThread();
            lock (_sync)
            {
                _restart = true;
                _executor.Start();
            }
        }

        protected void AddSource(IProcessor session)
        {
            EnsureNoErrorInThread();
            // The -1 below makes the first pass list the new source as updated, and the source
            // records this agent so it can Signal it.
            if (_executor.StopRequested)
            {
                throw new AgentException("It's not allowed to add sources after an Agent was halted.");
            }
            lock (_sync)
            {
                _sessions[session] = -1;
                session.Self.AddAgent(this);
            }
            Signal();
        }

        protected void RemoveSource(IProcessor session)
        {
            EnsureNoErrorInThread();
            lock (_sync)
            {
                _sessions.Remove(session);
                session.Self.RemoveAgent(this);
            }
            Signal();
        }

        /// <summary>
        /// Returns true as soon as any source has no version, leaving _newSessions partly filled.
        /// Example: with _sessions {A:-1, B:5}, A reporting 0 and B reporting 5, the pass ends with
        /// _newSessions {A:0, B:5}, _updatedSessions [A] and one Begin call.
        /// </summary>
        bool CollectSessions()
        {
            bool unavailable = false;
            _updatedSessions.Clear();
            _newSessions.Clear();
            _copy.Clear();
            lock (_sync)
            {
                foreach (var session in _sessions)
                {
                    _copy.Add(session.Key, session.Value);
                }
            }

            // A change in the source set since the last applied pass counts as a change even when
            // no version rose.
            if (_appliedSessionCount != _copy.Count)
            {
                _sound.Begin();
            }

            long length;
            foreach (var session in _copy)
            {
                if (session.Key.Self.TryGetVersion(out length))
                {
                    _newSessions[session.Key] = length;
                    if (session.Value < length)
                    {
                        _sound.Begin();
                        _updatedSessions.Add(session.Key);
                    }
                }
                else
                {
                    unavailable = true;
                    break;
                }
            }
            return unavailable;
        }

        /// <summary>
        /// Re-reads every source after the sleep. A source that lost its version, was not read, or
        /// moved since CollectSessions causes a retry instead of an apply.
        /// </summary>
        bool TestChangedSessions()
        {
            long clock;
            long time;
            foreach (var sess in _copy)
            {
                if ((!sess.Key.Self.TryGetVersion(out clock)) || (!_newSessions.TryGetValue(sess.Key, out time)) ||
                    (time != clock))
                {
                    return true;
                }
            }

            return false;
        }

        void UpdateSessions()
        {
            lock (_sync)
            {
                // When the live source set no longer matches what was read, the pass returns with
                // _restart still set, and the Signal from AddSource or RemoveSource runs a fresh
                // pass.
                if (CountDiffers())
                {
                    return;
                }
                Update();
                _appliedSessionCount = _sessions.Count;
            }
            _restart = false;
            ProcessChanged(_updatedSessions);
        }
        
        void Update()
        {
            // Swaps rather than copies; CollectSessions clears the old map at the start of the
            // next pass.
            var temp = _sessions;
            _sessions = _newSessions;
            _newSessions = temp;
        }
        
        bool CountDiffers()
        {
            return _sessions.Keys.Count != _newSessions.Count ||
                _sessions.Keys.Any(k => !_newSessions.ContainsKey(k));
        }

        /// <summary>
        /// A pass that saw versions move during its sleep restarts the worker. Exceptions are kept
        /// in _error instead of ending the thread.
        /// </summary>
        void RunAgentInternal()
        {
            try
            {
                var again = RunStep();
                if (again)
                {
                    _executor.Start();
                }
            }
            catch (Exception ex)
            {
                _error = ex;
            }
        }

        void OnAgentThreadStopped()
        {
            // Releases the output so another agent can attach, and moves Status to Halted.
            _sound.Detach(this);
            _terminated = true;
        }

        bool RunStep()
        {
            var unavailable = CollectSessions();
            var again = false;
            // A pass applies only while the output is in Kind.Second and every source has a
            // version. If the output is in another kind and all sources have versions, the pass
            // does nothing.
            if (_sound.Status == Kind.Second && !unavailable)
            {
                if (_sleepMilliseconds < 0)
                {
                    UpdateSessions();
                    return again;
                }
                Thread.Sleep(_sleepMilliseconds);
                if (TestChangedSessions())
                {
                    again = true;
                }
                else
                {
                    UpdateSessions();
                }
            }
            else if (unavailable)
            {
                // A source without a version calls Begin on the output instead of applying.
                _sound.Begin();
            }
            return again;
        }

        public void RunOnce()
        {
            // Runs on the calling thread. The retry result is dropped, and exceptions reach the
            // caller rather than _error.
            RunStep();
        }

        void EnsureNoErrorInThread()
        {
            if (_error != null)
            {
                throw new AgentException(this, "This Agent terminated because an Exception occurred in its thread", _error);
            }
        }
        #endregion

        public enum AgentStatus
        {
            Idle = 0,
            Running = 1,
            Stopped = 2,
            Halted = 3
        }
    }
}
