/*
 * Keeps a data object's processing state as a replaceable state object and offers transitions
 * driven by callers and agents: IsReady, Accept, Begin, End, Pause, Resume and Cancel. Each
 * transition computes the next state under _sync. When the result is a new object, it signals
 * every reading agent and raises Changed outside the lock. Agents read this object as a source
 * through TryGetVersion, which yields a version only in Kind.Fourth states, and one agent at a
 * time may Attach as its writer. The mode picks the start state: Off starts ready, On starts
 * pending and Manual starts as a counter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace BrivaTia
{
	public abstract class DataObject : IProcessor
	{
		
		public DataObject(Mode kind)
		{
			_kind = kind;
			// Any mode other than these three throws, so a constructed object always has a state.
			switch (kind)
			{
				case Mode.Off:
					_notifier = new ReadyState();
					return;
				case Mode.On:
					_notifier = new PendingState();
					return;
				case Mode.Manual:
					_notifier = new CountState();
					return;
				default:
					throw new NotImplementedException("Type not available yet.");
			}
		}

		protected DataObject(bool unused)
		{
		}
		
        #region Session Management
        /// <summary>
        /// Agents that read this object as a source. They are added through Agent.AddSource,
        /// removed by RemoveSource or Refresh, and signalled on changes.
        /// </summary>
        readonly List<Agent> _agents = new List<Agent>();
        readonly object _sync = new object();
        readonly Mode _kind;
        /// <summary>
        /// The single agent writing to this object, set by Attach and cleared by Detach.
        /// </summary>
        Agent _sessions;
        /// <summary>
        /// Current state. A change of reference after a transition is what triggers NotifyChanged.
        /// </summary>
        DataObjectState _notifier;
        #endregion

        #region Session Stuff

        public IList<Agent> Agents
        {
            get
            {
                // Returns the live list rather than a copy; AddAgent and RemoveAgent change it
                // under _sync.
                return _agents;
            }
        }
		
        public Agent Input
        {
            get
            {
                return _sessions;
            }
        }

        public DataObject Self
        {
            get { return this; }
        }
		
        public Mode GetKind()
        {
            return _kind;
        }

        public event EventHandler Changed;

        public event PropertyChangedEventHandler PropertyChanged;

        public void Attach(Agent agent)
        {
            lock (_sync)
            {
                // Allows one writer at a time; a second Attach throws until Detach clears the
                // first.
                if (_sessions != null)
                {
                    throw new AgentException(this, "Multiple sources registered!");
                }
                _sessions = agent;
            }
        }

        public void Detach(Agent agent)
        {
            lock (_sync)
            {
                // Only the attached agent can detach. Detaching when none is attached, or
                // detaching a different agent, throws.
                if (_sessions == null)
                {
                    throw new AgentException(this, "Tried to unregister, when not registered!");
                }
                if (_sessions != agent)
                {
                    throw new AgentException(this, "Tried to unregister not registered agent!");
                }
                _sessions = null;
            }
        }

        public Kind Status
        {
            get
            {
                lock (_sync)
                {
                    return _notifier.Status();
                }
            }
        }

        /// <summary>
        /// Changes state despite its name. In Kind.Second it moves Ready to Progress, or Active to
        /// Progressed, at progress 0, notifies, and returns true. In any other kind it changes
        /// nothing and returns false.
        /// </summary>
        public bool IsReady()
        {
            bool update;
            lock (_sync)
            {
                if (_notifier.Status() != Kind.Second)
                {
                    return false;
                }
                var newNoti = _notifier.WithProgress(0f);
                update = !ReferenceEquals(_notifier, newNoti);
                _notifier = newNoti;
            }
            if (update)
            {
                NotifyChanged();
            }
            return true;
        }

        /// <summary>
        /// Acts only in Kind.Third. The value replaces the stored progress rather than adding to
        /// it, so Accept(0.25f) then Accept(0.5f) leaves Progress at 0.5. Both progress states
        /// update in place and return themselves, so the result of WithProgress is not stored. Only
        /// PropertyChanged for Progress is raised; agents are not signalled.
        /// </summary>
        public bool Accept(float progressBy)
        {
            bool update = false;
            lock (_sync)
            {
                if (_notifier.Status() == Kind.Third)
                {
                    _notifier.WithProgress(progressBy);
                    update = true;
                }
            }

            if (update)
            {
                OnPropertyChanged("Progress");
            }
            return update;
        }

        /// <summary>
        /// Progress and Versioned return to Ready, and Progressed and Completed return to Pending.
        /// Other states stay as they are and raise nothing.
        /// </summary>
        public void Begin()
        {
            bool update;
            lock (_sync)
            {
                var newNoti = _notifier.Complete();
                update = !ReferenceEquals(_notifier, newNoti);
                _notifier = newNoti;
            }
            if (update)
            {
                NotifyChanged();
            }
        }

        /// <summary>
        /// Progress becomes a new Versioned and Progressed becomes a Completed, each with a fresh
        /// version; a Versioned gets a newer Versioned; a Manual counter counts up in place. Agents
        /// are signalled even when the state object is unchanged, which is how a counter increment
        /// reaches them without a Changed event.
        /// </summary>
        public void End()
        {
            bool update;
            lock (_sync)
            {
                var newNoti = _notifier.Increment();
                update = !ReferenceEquals(_notifier, newNoti);
                _notifier = newNoti;
            }
            if (update)
            {
                NotifyChanged();
            }
            NotifyAgents();
        }

        /// <summary>
        /// The stored value in the two progress states, 1 once Completed, and 0 otherwise.
        /// </summary>
        public float Progress
        {
            get
            {
                lock (_sync)
                {
                    return _notifier.GetProgress();
                }
            }
        }

        /// <summary>
        /// Finished goes to Ready and Pending goes to Active; other states ignore it.
        /// </summary>
        public void Resume()
        {
            bool update;
            lock (_sync)
            {
                var newNoti = _notifier.Resume();
                update = !ReferenceEquals(_notifier, newNoti);
                _notifier = newNoti;
            }
            if (update)
            {
                NotifyChanged();
            }
        }

        /// <summary>
        /// Ready, Progress and Versioned go to Finished; Active and Progressed go to Pending; the
        /// rest ignore it.
        /// </summary>
        public void Pause()
        {
            bool update;
            lock (_sync)
            {
                var newNoti = _notifier.Pause();
                update = !ReferenceEquals(_notifier, newNoti);
                _notifier = newNoti;
            }
            if (update)
            {
                NotifyChanged();
            }
        }

        /// <summary>
        /// Progress and Versioned reset to Ready; Active, Progressed and Completed reset to
        /// Pending.
        /// </summary>
        protected void Cancel()
        {
            bool update;
            lock (_sync)
            {
                var newNoti = _notifier.Reset();
                update = !ReferenceEquals(_notifier, newNoti);
                _notifier = newNoti;
            }
            if (update)
            {
                NotifyChanged();
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means an unsubscribe between the check and the call cannot
            // leave a null delegate to invoke.
            var handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Friends Interfaces
        internal void AddAgent(Agent agent)
        {
            lock (_sync)
            {
                if (!_agents.Contains(agent))
                {
                    _agents.Add(agent);
                }
            }
        }

        internal void RemoveAgent(Agent agent)
        {
            lock (_sync)
            {
                if (_agents.Contains(agent))
                {
                    _agents.Remove(agent);
                }
            }
        }

        internal bool TryGetVersion(out long time)
        {
            // Ready, Progress, Finished, Pending, Active and Progressed report no version, and the
            // agent treats that as an unavailable source.
            lock (_sync)
            {
                return _notifier.TryGetCount(out time);
            }
        }
        #endregion

        #region Private Methods

        void NotifyChanged()
        {
            // The agent list is copied under _sync and signalled outside it, so Agent.Signal,
            // which takes the agent's own lock, runs without this object's lock held. Changed is
            // raised after the agents.
            List<Agent> agents;
            lock (_sync)
            {
                agents = _agents.ToList();
            }
            foreach (var agent in agents)
            {
                agent.Signal();
            }
            var handler = Changed;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        void NotifyAgents()
        {
            // Same signalling as NotifyChanged, without raising Changed.
            List<Agent> agents;
            lock (_sync)
            {
                agents = _agents.ToList();
            }
            foreach (var agent in agents)
            {
                agent.Signal();
            }
        }
        #endregion

        #region States

        /// <summary>
        /// Every transition defaults to returning this, which means no change, and each state
        /// overrides only the moves it allows. Kinds group the states: First is Finished and
        /// Pending, Second is Ready and Active, Third is the two progress states, and Fourth is the
        /// counted states.
        /// </summary>
        private abstract class DataObjectState
        {
            protected DataObjectState()
            {
            }

            public abstract Kind Status();

            public abstract DataObjectState Clone();

            public virtual DataObjectState Pause()
            {
                return this;
            }

            public virtual DataObjectState Resume()
            {
                return this;
            }

            public virtual DataObjectState WithProgress(float progress)
            {
                return this;
            }

            public virtual DataObjectState Increment()
            {
                return this;
            }

            public virtual DataObjectState Complete()
            {
                return this;
            }

            public virtual DataObjectState Reset()
            {
                return this;
            }

            public virtual bool TryGetCount(out long count)
            {
                count = 0L;
                return false;
            }

            public virtual float GetProgress()
            {
                return 0f;
            }

            public virtual bool IsReady()
            {
                return false;
            }
        }

        /// <summary>
        /// Kind.Second state on the Off path. IsReady leads to Progress and Pause leads to
        /// Finished.
        /// </summary>
        private class ReadyState : DataObjectState
        {
            public override DataObjectState WithProgress(float progress)
            {
                return new ProgressState(progress);
            }

            public override bool IsReady()
            {
                return true;
            }

            public override DataObjectState Pause()
            {
                return new FinishedState();
            }

            public override Kind Status()
            {
                return Kind.Second;
            }

            public override DataObjectState Clone()
            {
                return new ReadyState();
            }
        }

        /// <summary>
        /// Kind.Third state on the Off path. End leads to Versioned, and Complete or Reset return
        /// to Ready.
        /// </summary>
        private class ProgressState : DataObjectState
        {
            float _progress;

            public ProgressState(float progress)
            {
                _progress = progress;
            }

            public override DataObjectState Clone()
            {
                return new ProgressState(_progress);
            }

            public override Kind Status()
            {
                return Kind.Third;
            }

            public override DataObjectState WithProgress(float progress)
            {
                // Updates in place and returns this, which Accept relies on.
                _progress = progress;
                return this;
            }

            public override DataObjectState Pause()
            {
                return new FinishedState();
            }

            public override DataObjectState Complete()
            {
                return new ReadyState();
            }

            public override float GetProgress()
            {
                return _progress;
            }

            public override DataObjectState Reset()
            {
                return new ReadyState();
            }

            public override DataObjectState Increment()
            {
                return new VersionedState();
            }
        }

        /// <summary>
        /// Start state for Manual mode, with a count beginning at 0. End raises the count in place,
        /// and no other transition leaves this state.
        /// </summary>
        private class CountState : DataObjectState
        {
            long _count;

            public override Kind Status()
            {
                return Kind.Fourth;
            }

            public override DataObjectState Clone()
            {
                var clone = new CountState();
                clone._count = _count;
                return clone;
            }

            public override bool TryGetCount(out long count)
            {
                count = _count;
                return true;
            }

            public override DataObjectState Increment()
            {
                _count++;
                return this;
            }
        }

        /// <summary>
        /// Versions come from a static counter shared by every VersionedState, so each new object
        /// gets a number larger than any earlier one in any data object. The counter is advanced
        /// atomically, since different data objects hold different locks.
        /// </summary>
        private class VersionedState : DataObjectState
        {
            static long _nextVersion = 1L;
            long _version;

            public VersionedState()
            {
                // Interlocked.Increment returns the new value, so subtracting 1 gives the number
                // this instance claimed: the first instance gets 1, the next gets 2.
                _version = Interlocked.Increment(ref _nextVersion) - 1L;
            }

            public override DataObjectState Clone()
            {
                // Building the clone still claims a number from the shared counter before the copy
                // overwrites it.
                var clone = new VersionedState();
                clone._version = _version;
                return clone;
            }

            public override DataObjectState Pause()
            {
                return new FinishedState();
            }

            public override Kind Status()
            {
                return Kind.Fourth;
            }

            public override bool TryGetCount(out long count)
            {
                count = _version;
                return true;
            }

            public override DataObjectState Reset()
            {
                return new ReadyState();
            }

            public override DataObjectState Complete()
            {
                return new ReadyState();
            }

            public override DataObjectState Increment()
            {
                return new VersionedState();
            }
        }

        /// <summary>
        /// Paused state on the Off path; only Resume leaves it, back to Ready.
        /// </summary>
        private class FinishedState : DataObjectState
        {
            public override DataObjectState Resume()
            {
                return new ReadyState();
            }

            public override Kind Status()
            {
                return Kind.First;
            }

            public override DataObjectState Clone()
            {
                return new FinishedState();
            }
        }

        /// <summary>
        /// Start state for On mode, and the target of Pause, Reset and Complete on that path.
        /// Resume leads to Active.
        /// </summary>
        private class PendingState : DataObjectState
        {
            public override DataObjectState Resume()
            {
                return new ActiveState();
            }

            public override Kind Status()
            {
                return Kind.First;
            }

            public override DataObjectState Clone()
            {
                return new PendingState();
            }
        }

        /// <summary>
        /// Kind.Second state on the On path. IsReady leads to Progressed.
        /// </summary>
        private class ActiveState : DataObjectState
        {
            public override DataObjectState Clone()
            {
                return new ActiveState();
            }

            public override Kind Status()
            {
                return Kind.Second;
            }

            public override DataObjectState Pause()
            {
                return new PendingState();
            }

            public override DataObjectState WithProgress(float progress)
            {
                return new ProgressedState(progress);
            }

            public override DataObjectState Reset()
            {
                return new PendingState();
            }
        }

        /// <summary>
        /// Like ProgressState, except its moves lead back to Pending and End produces a Completed
        /// state.
        /// </summary>
        private class ProgressedState : DataObjectState
        {
            float _progress;

            public ProgressedState(float progress)
            {
                _progress = progress;
            }

            public override DataObjectState Clone()
            {
                return new ProgressedState(_progress);
            }

            public override Kind Status()
            {
                return Kind.Third;
            }

            public override DataObjectState WithProgress(float progress)
            {
                _progress = progress;
                return this;
            }

            public override DataObjectState Reset()
            {
                return new PendingState();
            }

            public override DataObjectState Complete()
            {
                return new PendingState();
            }

            public override DataObjectState Increment()
            {
                return new CompletedState();
            }

            public override DataObjectState Pause()
            {
                return new PendingState();
            }

            public override float GetProgress()
            {
                return _progress;
            }
        }

        private class CompletedState : DataObjectState
        {
            /// <summary>
            /// A separate counter from VersionedState's, so the two version sequences advance
            /// independently.
            /// </summary>
            static long _nextVersion = 1L;
            long _version;

            public CompletedState()
            {
                _version = Interlocked.Increment(ref _nextVersion) - 1L;
            }

            public override Kind Status()
            {
                return Kind.Fourth;
            }

            public override DataObjectState Clone()
            {
                var clone = new CompletedState();
                clone._version = _version;
                return clone;
            }

            public override bool TryGetCount(out long count)
            {
                count = _version;
                return true;
            }

            public override DataObjectState Reset()
            {
                return new PendingState();
            }

            public override DataObjectState Complete()
            {
                return new PendingState();
            }

            public override float GetProgress()
            {
                return 1f;
            }
        }
        #endregion
    }
}
