/*
 * Reentrant per-instance lock with hooks for acquire and release, coordinated with the other
 * instances the same thread already holds. A static map from managed thread id to the lock objects
 * that thread holds lets Open, when its own lock is contended, drop them all and then retake the
 * whole set together with backoff. Each nested Open adds one list entry and each Close removes
 * one, so OnAcquired fires on the outermost Open and OnReleased on the matching last Close.
 * Serialize hands out either the instance itself or a per-context value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BrivaTia
{
    public abstract class LockableResource : IToggleable
    {
        private readonly object syncRoot = new object();

        /// <summary>
        /// Guards busySyncRootsAll, which every instance and thread shares.
        /// </summary>
        private static readonly object syncRootAll = new object();
        private static readonly Dictionary<int, List<object>> busySyncRootsAll = new Dictionary<int, List<object>>();

        private bool released = false;

        private bool isEnabled;

        protected abstract void OnAcquired();
        protected abstract void OnReleased();

        protected abstract object CreateValue();

        protected abstract void InitializeValue(object value, IDictionary<CloneContext, object> context);

        protected object LockToken
        {
            get { return this.syncRoot; }
        }

        /// <summary>
        /// Locks until all other threads having locked the same busySyncRoots are unlocked.
        /// </summary>
        public void Open()
        {
            int key = Thread.CurrentThread.ManagedThreadId;
            List<object> syncRoots;

            lock (syncRootAll)
            {
                if (!busySyncRootsAll.ContainsKey(key))
                    busySyncRootsAll[key] = new List<object>();

                syncRoots = busySyncRootsAll[key];
            }

            // Monitor is reentrant, so a thread that already holds this lock succeeds here and
            // takes the else branch.
            if (!Monitor.TryEnter(this.syncRoot))
            // It seems that one other piece of code has already locked us, so we can't be the first.
            {
                // Releases each lock this thread holds, one exit per list entry, so other threads
                // are not kept waiting on them while this one retries.
                foreach (var lockRoot in syncRoots)
                    Monitor.Exit(lockRoot);

                syncRoots.Add(this.syncRoot);
                int i = 0, count = syncRoots.Count();

                // Tries to take every listed lock in order; on any failure it releases the ones
                // just taken and retries. Later rounds sleep longer: on round 25, for example, it
                // waits a random time below 1000 ms plus up to 99×25 = 2475 ms.
                while (true)
                {
                    i++;
                    int lockCount;
                    for (lockCount = 0; lockCount < count; lockCount++)
                        if (!Monitor.TryEnter(syncRoots[lockCount]))
                            break;

                    // success
                    if (lockCount == count)
                        break;

                    for (int unlockCount = 0; unlockCount < lockCount; unlockCount++)
                        Monitor.Exit(syncRoots[unlockCount]);

                    Thread.Sleep(0);

                    if (i > 10)
                        Thread.Sleep(new System.Random().Next(1000));

                    if (i > 20)
                        Thread.Sleep(new System.Random().Next(100) * i);
                }
            }
            else
            {
                lock (syncRootAll)
                {
                    if (!busySyncRootsAll.ContainsKey(key))
                        busySyncRootsAll[key] = new List<object>();

                    busySyncRootsAll[key].Add(this.syncRoot);
                }
            }

            // we were the first
            if (syncRoots.Count(o => o == this.syncRoot) == 1)
                this.OnAcquired();
        }

        public void Close()
        {
            bool removed = false;

            lock (syncRootAll)
            {
                var key = Thread.CurrentThread.ManagedThreadId;
                // Close must follow an Open on the same thread: with no list for this thread the
                // indexer throws, and Monitor.Exit throws if the lock is not held.
                busySyncRootsAll[key].Remove(this.syncRoot);

                List<object> remaining = busySyncRootsAll[key];
                if (remaining.Count(o => o == this.syncRoot) == 0)
                    removed = true;

                // Removing the thread's empty list keeps the static map from growing with threads
                // that are done.
                if (busySyncRootsAll[key].Count() == 0)
                    busySyncRootsAll.Remove(key);
            }

            // OnReleased runs only at the last nested Close, so inner Closes do not run it.
            if (removed && !released)
            {
                released = true;
                this.OnReleased();
            }

            if (removed)
                released = false;

            // Releases one level of this instance's monitor; any outer Open on this thread still
            // holds it.
            Monitor.Exit(this.syncRoot);
        }

        public object Serialize(IDictionary<CloneContext, object> context)
        {
            // When enabled, the instance itself stands for its value instead of a created one.
            if (isEnabled)
            {
                return this;
            }

            if (context.ContainsKey(key))
            {
                return context[key];
            }

            object value = this.CreateValue();
            // The value is stored before InitializeValue runs. A Serialize call on this instance
            // reached again during initialization with the same context therefore returns this
            // value instead of creating another.
            context[key] = value;
            InitializeValue(value, context);
            return value;
        }

        public bool IsEnabled
        {
            get
            {
                // Takes the same monitor as Open, so a reader blocks while another thread holds
                // the resource.
                lock (this.syncRoot)
                {
                    return isEnabled;
                }
            }
            set
            {
                lock (this.syncRoot)
                {
                    isEnabled = value;
                }
            }
        }

        /// <summary>
        /// Per-instance key under which Serialize caches its value in a context.
        /// </summary>
        private readonly CloneContext key = new CloneContext();
    }
}
