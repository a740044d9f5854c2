/*
 * Tracks a tree of IDescribable objects and turns each atomic change into batched per-type
 * notifications for subscribers. ExecuteChange or ExecuteChanges takes the lock, starts the
 * collection dictionaries, applies the given changes and then every registered change set. While
 * they apply, events from the record set and from tracked objects register or unregister objects
 * and record which items were added, removed or changed for each type. DispatchCollectedEvents
 * turns what was collected into queued calls for handlers that are still alive, and RunQueuedCalls
 * runs those calls after the lock is released. The same lock backs cloning: OnAcquired holds it
 * until OnReleased, and CreateValue with InitializeValue build a copy wired to its own handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;

namespace BrivaTia
{
    public sealed class ChangeTracker : LockableResource
    {
        /// <summary>
        /// Calls produced by DispatchCollectedEvents wait here until RunQueuedCalls drains them
        /// outside the lock. The queue is shared, so a call queued by one command may be run by
        /// whichever thread drains the queue next.
        /// </summary>
        private readonly Queue<IQueuedCall> pendingCalls = new Queue<IQueuedCall>();
        /// <summary>
        /// Handler tables keyed by tracked type. Each entry is a weak reference to a ValueHolder,
        /// so registering does not keep a subscriber alive; dead entries are pruned when the table
        /// is next walked. Collect* only records a change for a type that has a table entry here.
        /// </summary>
        private readonly Dictionary<Type, HashSet<WeakReference>> signalHandlers = new Dictionary<Type, HashSet<WeakReference>>();
        private readonly Dictionary<Type, HashSet<WeakReference>> objectBatchHandlers = new Dictionary<Type, HashSet<WeakReference>>();
        private readonly Dictionary<Type, HashSet<WeakReference>> propertyBatchHandlers = new Dictionary<Type, HashSet<WeakReference>>();
        private readonly Dictionary<Type, HashSet<WeakReference>> addedHandlers = new Dictionary<Type, HashSet<WeakReference>>();
        private readonly Dictionary<Type, HashSet<WeakReference>> removedHandlers = new Dictionary<Type, HashSet<WeakReference>>();
        /// <summary>
        /// Nesting level of atomic commands. It is 1 while a command is applying, and object events
        /// are accepted only at that level.
        /// </summary>
        private int depth = default(int);
        /// <summary>
        /// Extra changes that are re-applied at the end of every command, inside the same atomic
        /// window, so their effects are collected with the command's own events.
        /// </summary>
        private IList<IMergeable> changeSets = new List<IMergeable>();
        /// <summary>
        /// Live tracked objects grouped by every type they report from GetTypes. An entry is
        /// removed as soon as its set becomes empty.
        /// </summary>
        private readonly Dictionary<Type, HashSet<IDescribable>> objectsByType = new Dictionary<Type, HashSet<IDescribable>>();
        /// <summary>
        /// How many times each object is reachable in the tree. An object reached through two
        /// parents is subscribed and reported only once, and it stays tracked until both parents
        /// drop it.
        /// </summary>
        private readonly Dictionary<IDescribable, int> referenceCounts = new Dictionary<IDescribable, int>();
        private readonly RecordSet records = new RecordSet();
        /// <summary>
        /// The five collection fields below are non-null only between BeginCollectingEvents and the
        /// end of the command. Outside a command they stay null, which is why object events are
        /// refused then.
        /// </summary>
        private HashSet<Type> changedTypes = null;
        private Dictionary<Type, HashSet<object>> changedObjects = null;
        private Dictionary<Type, HashSet<Tuple<object, PropertyChangedEventArgs>>> changedProperties = null;
        private Dictionary<Type, HashSet<object>> addedObjects = null;
        private Dictionary<Type, HashSet<object>> removedObjects = null;
        /// <summary>
        /// Used only by CreateValue. Field initializers still run, but the record set is not
        /// subscribed here; InitializeValue does that on the clone.
        /// </summary>
        private ChangeTracker(bool isClone) {}

        public ChangeTracker()
        : base()
        {
            // Changes to the root record set flow through the same register/unregister path as
            // changes to any tracked object's children.
            this.records.RecordsAdded += new ChildrenHandler(this.OnChildrenAdded);
            this.records.RecordsRemoved += new ChildrenHandler(this.OnChildrenRemoved);
        }

        public IList<IMergeable> ChangeSets {
            set {
                bool lockTaken = false;
                Object lockObject = default(Object);
                try
                {
                    // Shares the lock used by commands, so the list cannot be swapped while a
                    // command is iterating it.
                    Monitor.Enter(lockObject = this.LockToken, ref lockTaken);
                    this.changeSets = value;
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Enter and Exit let a caller hold the tracker lock across several calls. Monitor is
        /// reentrant, so the same thread can still run commands while holding it, but other threads
        /// block.
        /// </summary>
        public void Enter()
        {
            Monitor.Enter(this.LockToken);
        }

        /// <summary>
        /// Returns the tracker's own set, not a copy, so the caller sees later additions and
        /// removals. An unknown type gets a fresh empty set that is not stored.
        /// </summary>
        internal HashSet<IDescribable> GetDependents(Type type) {
            if (this.objectsByType.ContainsKey(type))
            {
                return this.objectsByType[type];
            }
            return new HashSet<IDescribable>();
        }

        public void Exit()
        {
            Monitor.Exit(this.LockToken);
        }

        public void AddObjects(IEnumerable<IDescribable> items)
        {
            List<IMergeable> changes = new List<IMergeable>();
            // BeginAdd only builds the change; registration and the added events happen when
            // ExecuteChanges applies it inside the atomic window.
            changes.Add(this.records.BeginAdd(items));
            this.ExecuteChanges(changes);
        }

        public void AddObject(IDescribable item)
        {
            List<IMergeable> changes = new List<IMergeable>
            {
                this.records.BeginAdd(new List<IDescribable>(new IDescribable[1] { item })),
            };
            this.ExecuteChanges(changes);
        }

        public IList<IDescribable> GetObjects()
        {
            // Copies the root record set's children, so changes made to the returned list do not
            // affect the tracker.
            return new List<IDescribable>(this.records.GetChildren());
        }

        public void RemoveObjects(IEnumerable<IDescribable> items)
        {
            List<IMergeable> changes = new List<IMergeable>();
            changes.Add(this.records.BeginRemove(items));
            this.ExecuteChanges(changes);
        }

        public void RemoveObject(IDescribable item)
        {
            List<IMergeable> changes = new List<IMergeable>
            {
                this.records.BeginRemove(new List<IDescribable>(new IDescribable[1] { item })),
            };
            this.ExecuteChanges(changes);
        }

        /// <summary>
        /// Each check catches a collection that was started but never dispatched or reset; any
        /// non-null field means another command's state is still live.
        /// </summary>
        private void BeginCollectingEvents()
        {
            if (this.changedObjects != null)
            {
                throw new Exception("Collect events started twice! (object)");
            }
            if (this.changedTypes != null)
            {
                throw new Exception("Collect events started twice! (type)");
            }
            if (this.changedProperties != null)
            {
                throw new Exception("Collect events started twice! (property)");
            }
            if (this.addedObjects != null)
            {
                throw new Exception("Collect events started twice! (object added)");
            }
            if (this.removedObjects != null)
            {
                throw new Exception("Collect events started twice! (object removed)");
            }
            this.changedObjects = new Dictionary<Type, HashSet<object>>();
            this.changedTypes = new HashSet<Type>();
            this.changedProperties = new Dictionary<Type, HashSet<Tuple<object, PropertyChangedEventArgs>>>();
            this.addedObjects = new Dictionary<Type, HashSet<object>>();
            this.removedObjects = new Dictionary<Type, HashSet<object>>();
        }

        /// <summary>
        /// The holder is reached through WeakReference.Target, and a null target means the holder
        /// was collected. Dead references are gathered and removed after the loop, because the set
        /// cannot be changed while it is being enumerated.
        /// </summary>
        private void ForEachLiveHandler<T>(HashSet<WeakReference> handlers, Action<T> action) where T : class
        {
            List<WeakReference> deadReferences = null;
            foreach (WeakReference reference in handlers)
            {
                Object target = reference.Target;
                if (target != null)
                {
                    // The target is cast to ValueHolder<T>, so a table must only hold holders of
                    // the matching handler type, as the Register* methods ensure.
                    action(((ValueHolder<T>)target).Get());
                }
                else
                {
                    if (deadReferences == null)
                    {
                        deadReferences = new List<WeakReference>();
                    }
                    deadReferences.Add(reference);
                }
            }
            if (deadReferences != null)
            {
                handlers.ExceptWith(deadReferences);
            }
        }

        /// <summary>
        /// Handlers are not invoked here; each one is wrapped in a queued call so it can run after
        /// the lock is released. The lookups into the handler tables cannot miss, because Collect*
        /// only creates an entry for a type that already has handlers.
        /// </summary>
        private void DispatchCollectedEvents()
        {
            foreach (Type type in this.changedTypes)
            {
                // A signal handler gets one call per command for its type, however many properties
                // changed.
                HashSet<WeakReference> handlers = this.signalHandlers[type];
                this.ForEachLiveHandler<Signal>(handlers, (handler => {
                    this.pendingCalls.Enqueue(new CallbackCall(handler));
                }));
            }
            foreach (KeyValuePair<Type, HashSet<object>> entry in this.changedObjects)
            {
                KeyValuePair<Type, HashSet<object>> current = entry;
                HashSet<WeakReference> handlers = this.objectBatchHandlers[current.Key];
                this.ForEachLiveHandler<ItemsHandler<object>>(handlers, (handler => {
                    // The call keeps a reference to the collected set itself, which stays valid
                    // after the dictionary fields are set to null below.
                    this.pendingCalls.Enqueue(new BatchCall(handler, current.Value));
                }));
            }
            foreach (KeyValuePair<Type, HashSet<Tuple<object, PropertyChangedEventArgs>>> entry in this.changedProperties)
            {
                KeyValuePair<Type, HashSet<Tuple<object, PropertyChangedEventArgs>>> current = entry;
                HashSet<WeakReference> handlers = this.propertyBatchHandlers[current.Key];
                this.ForEachLiveHandler<PropertyChangedBatchHandler<object>>(handlers, (handler => {
                    this.pendingCalls.Enqueue(new PropertyBatchCall(handler, current.Value));
                }));
            }
            foreach (KeyValuePair<Type, HashSet<object>> entry in this.addedObjects)
            {
                KeyValuePair<Type, HashSet<object>> current = entry;
                // An object that was both added and removed during the same command is dropped
                // from both sets, so neither the added nor the removed handlers hear of it. For
                // example, added {a,b} and removed {b,c} become added {a} and removed {c}. A set
                // emptied this way is still dispatched, so handlers can receive an empty batch.
                if (this.removedObjects.ContainsKey(current.Key))
                {
                    List<object> addedAndRemoved = current.Value.Intersect<object>(this.removedObjects[current.Key]).ToList<object>();
                    foreach (object item in addedAndRemoved)
                    {
                        current.Value.Remove(item);
                        this.removedObjects[current.Key].Remove(item);
                    }
                }
                HashSet<WeakReference> handlers = this.addedHandlers[current.Key];
                this.ForEachLiveHandler<ItemsHandler<object>>(handlers, (handler => {
                    this.pendingCalls.Enqueue(new BatchCall(handler, current.Value));
                }));
            }
            foreach (KeyValuePair<Type, HashSet<object>> entry in this.removedObjects)
            {
                KeyValuePair<Type, HashSet<object>> current = entry;
                HashSet<WeakReference> handlers = this.removedHandlers[current.Key];
                this.ForEachLiveHandler<ItemsHandler<object>>(handlers, (handler => {
                    this.pendingCalls.Enqueue(new BatchCall(handler, current.Value));
                }));
            }
            // Clearing the fields ends the collection window, so the finally block in the command
            // and the next BeginCollectingEvents both find them null.
            this.changedTypes = null;
            this.changedObjects = null;
            this.changedProperties = null;
            this.addedObjects = null;
            this.removedObjects = null;
        }

        /// <summary>
        /// Walks the items depth-first. A first sighting records the item under each of its types,
        /// queues an added notice, subscribes to its events and then registers its children. A
        /// repeat sighting only increments its count and does not recurse, because the children
        /// were already registered the first time.
        /// </summary>
        private void RegisterObjects(IEnumerable<IDescribable> items)
        {
            foreach (IDescribable item in items)
            {
                if (this.referenceCounts.ContainsKey(item))
                {
                    this.referenceCounts[item] = this.referenceCounts[item] + 1;
                    continue;
                }
                IEnumerable<Type> types = item.GetTypes();
                foreach (Type type in types)
                {
                    if (!this.objectsByType.ContainsKey(type))
                    {
                        // The new set already holds the item, so the Add below is a no-op for this
                        // case.
                        this.objectsByType.Add(type, new HashSet<IDescribable>(new IDescribable[1] { item }));
                    }
                    this.objectsByType[type].Add(item);
                    this.CollectAdded(type, item);
                }
                this.referenceCounts[item] = 1;
                item.RecordsAdded += new ChildrenHandler(this.OnChildrenAdded);
                item.RecordsRemoved += new ChildrenHandler(this.OnChildrenRemoved);
                item.SetChanged += new ChangeHandler(this.OnObjectPropertyChanged);
                this.RegisterObjects(item.GetChildren());
            }
        }

        /// <summary>
        /// Records nothing when no added handler exists for the type, so unobserved types cost only
        /// a lookup. The HashSet keeps each item once per command.
        /// </summary>
        private void CollectAdded(Type type, IDescribable item)
        {
            if (this.addedHandlers.ContainsKey(type))
            {
                if (!this.addedObjects.ContainsKey(type))
                {
                    this.addedObjects[type] = new HashSet<object>();
                }
                if (!this.addedObjects[type].Contains(item))
                {
                    this.addedObjects[type].Add(item);
                }
            }
        }

        private void CollectRemoved(Type type, IDescribable item)
        {
            if (this.removedHandlers.ContainsKey(type))
            {
                if (!this.removedObjects.ContainsKey(type))
                {
                    this.removedObjects[type] = new HashSet<object>();
                }
                if (!this.removedObjects[type].Contains(item))
                {
                    this.removedObjects[type].Add(item);
                }
            }
        }

        /// <summary>
        /// The three handler kinds are checked independently. Signal subscribers get the type once,
        /// object-batch subscribers get each changed item once, and property-batch subscribers get
        /// every (item, args) pair. Pairs are deduplicated only when both parts compare equal.
        /// </summary>
        private void CollectPropertyChange(Type type, IDescribable item, PropertyChangedEventArgs args)
        {
            if (this.signalHandlers.ContainsKey(type))
            {
                if (!this.changedTypes.Contains(type))
                {
                    this.changedTypes.Add(type);
                }
            }
            if (this.objectBatchHandlers.ContainsKey(type))
            {
                if (!this.changedObjects.ContainsKey(type))
                {
                    this.changedObjects[type] = new HashSet<object>();
                }
                if (!this.changedObjects[type].Contains(item))
                {
                    this.changedObjects[type].Add(item);
                }
            }
            if (this.propertyBatchHandlers.ContainsKey(type))
            {
                if (!this.changedProperties.ContainsKey(type))
                {
                    this.changedProperties[type] = new HashSet<Tuple<object, PropertyChangedEventArgs>>();
                }
                this.changedProperties[type].Add(new Tuple<object, PropertyChangedEventArgs>(item, args));
            }
        }

        /// <summary>
        /// All three object event handlers take the lock and require depth 1. A change raised
        /// outside a command, or on another thread while a command holds the lock, either throws or
        /// waits for the lock.
        /// </summary>
        private void OnObjectPropertyChanged(Type type, IDescribable item, PropertyChangedEventArgs args)
        {
            bool lockTaken = false;
            Object lockObject = default(Object);
            try
            {
                Monitor.Enter(lockObject = this.LockToken, ref lockTaken);
                if (this.depth != 1)
                {
                    throw new Exception("changed event raised when not in 'atomic command'");
                }
                this.CollectPropertyChange(type, item, args);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(lockObject);
            }
        }

        private void OnChildrenRemoved(IDescribable sender, IEnumerable<IDescribable> children)
        {
            bool lockTaken = false;
            Object lockObject = default(Object);
            try
            {
                Monitor.Enter(lockObject = this.LockToken, ref lockTaken);
                if (this.depth != 1)
                {
                    throw new Exception("changed event raised when not in 'atomic command'");
                }
                this.UnregisterObjects(children);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(lockObject);
            }
        }

        private void OnChildrenAdded(IDescribable sender, IEnumerable<IDescribable> children)
        {
            bool lockTaken = false;
            Object lockObject = default(Object);
            try
            {
                Monitor.Enter(lockObject = this.LockToken, ref lockTaken);
                if (this.depth != 1)
                {
                    throw new Exception("changed event raised when not in 'atomic command'");
                }
                this.RegisterObjects(children);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Mirrors RegisterObjects. A count above 1 only decrements. At exactly 1, the children are
        /// released first and then the item leaves every type set, with a removed notice and
        /// unsubscribed events. An item with no count throws, so removing something twice fails on
        /// the second attempt.
        /// </summary>
        private void UnregisterObjects(IEnumerable<IDescribable> items)
        {
            foreach (IDescribable item in items)
            {
                if (!this.referenceCounts.ContainsKey(item))
                {
                    throw new Exception("Tried to remove object that is not properly registered! (reference count)");
                }
                int count = this.referenceCounts[item];
                if (count == 1)
                {
                    this.UnregisterObjects(item.GetChildren());
                    this.referenceCounts.Remove(item);
                }
                else
                {
                    this.referenceCounts[item] = this.referenceCounts[item] - 1;
                    continue;
                }
                IEnumerable<Type> types = item.GetTypes();
                foreach (Type type in types)
                {
                    this.CollectRemoved(type, item);
                    // Drops the type key once its last object goes, which keeps GetDependents and
                    // the clone from carrying empty sets.
                    this.objectsByType[type].Remove(item);
                    if (this.objectsByType[type].Count == 0)
                    {
                        this.objectsByType.Remove(type);
                    }
                }
                // A new delegate for the same target and method compares equal to the one
                // subscribed in RegisterObjects, so this removes that subscription.
                item.RecordsAdded -= new ChildrenHandler(this.OnChildrenAdded);
                item.RecordsRemoved -= new ChildrenHandler(this.OnChildrenRemoved);
                item.SetChanged -= new ChangeHandler(this.OnObjectPropertyChanged);
            }
        }

        /// <summary>
        /// The Register* methods share one pattern: create the type's weak set on first use, then
        /// add a weak reference to the holder. The caller must keep the holder alive for as long as
        /// it wants callbacks. Registering is also what lets Collect* start recording that type.
        /// </summary>
        internal void RegisterObjectHandler(Type type, ValueHolder<Signal> holder)
        {
            bool lockTaken = false;
            Object lockObject = default(Object);
            try
            {
                Monitor.Enter(lockObject = this.LockToken, ref lockTaken);
                if (!this.signalHandlers.ContainsKey(type))
                {
                    this.signalHandlers[type] = new System.Collections.Generic.HashSet<System.WeakReference>();
                }
                this.signalHandlers[type].Add(new System.WeakReference(holder));
            }
            finally
            {
                if (lockTaken) Monitor.Exit(lockObject);
            }
        }

        internal void RegisterObjectBatchHandler(Type type, ValueHolder<ItemsHandler<object>> holder)
        {
            bool lockTaken = false;
            Object lockObject = default(Object);
            try
            {
                Monitor.Enter(lockObject = this.LockToken, ref lockTaken);
                if (!this.objectBatchHandlers.ContainsKey(type))
                {
                    this.objectBatchHandlers[type] = new System.Collections.Generic.HashSet<System.WeakReference>();
                }
                this.objectBatchHandlers[type].Add(new System.WeakReference(holder));
            }
            finally
            {
                if (lockTaken) Monitor.Exit(lockObject);
            }
        }

        internal void RegisterAddedHandler(Type type, ValueHolder<ItemsHandler<object>> holder)
        {
            bool lockTaken = false;
            Object lockObject = default(Object);
            try
            {
                Monitor.Enter(lockObject = this.LockToken, ref lockTaken);
                if (!this.addedHandlers.ContainsKey(type))
                {
                    this.addedHandlers[type] = new System.Collections.Generic.HashSet<System.WeakReference>();
                }
                this.addedHandlers[type].Add(new System.WeakReference(holder));
            }
            finally
            {
                if (lockTaken) Monitor.Exit(lockObject);
            }
        }

        internal void RegisterRemovedHandler(Type type, ValueHolder<ItemsHandler<object>> holder)
        {
            bool lockTaken = false;
            Object lockObject = default(Object);
            try
            {
                Monitor.Enter(lockObject = this.LockToken, ref lockTaken);
                if (!this.removedHandlers.ContainsKey(type))
                {
                    this.removedHandlers[type] = new System.Collections.Generic.HashSet<System.WeakReference>();
                }
                this.removedHandlers[type].Add(new System.WeakReference(holder));
            }
            finally
            {
                if (lockTaken) Monitor.Exit(lockObject);
            }
        }

        internal void RegisterPropertyBatchHandler(Type type, ValueHolder<PropertyChangedBatchHandler<object>> holder)
        {
            bool lockTaken = false;
            Object lockObject = default(Object);
            try
            {
                Monitor.Enter(lockObject = this.LockToken, ref lockTaken);
                if (!this.propertyBatchHandlers.ContainsKey(type))
                {
                    this.propertyBatchHandlers[type] = new System.Collections.Generic.HashSet<System.WeakReference>();
                }
                this.propertyBatchHandlers[type].Add(new System.WeakReference(holder));
            }
            finally
            {
                if (lockTaken) Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// The binding is built under the lock and given this tracker; it is handed back after the
        /// lock is released.
        /// </summary>
        public ContextBinding<T> CreateSubscription<T>()
        where T : class
        {
            bool lockTaken = false;
            ContextBinding<T> binding;
            Object lockObject = default(Object);
            try
            {
                Monitor.Enter(lockObject = this.LockToken, ref lockTaken);
                binding = new ContextBinding<T>(this);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(lockObject);
            }
            return binding;
        }

        /// <summary>
        /// A command runs in three phases: apply under the lock with collection on, dispatch into
        /// the queue, then run the queued handlers with the lock released.
        /// </summary>
        public void ExecuteChange(IMergeable change)
        {
            try
            {
                Monitor.Enter(this.LockToken);
                this.depth = this.depth + 1;
                // Monitor is reentrant, so a handler or change that starts another command on the
                // same thread gets past Enter and is stopped here. For example, outer depth 1
                // becomes 2, this throws, the finally sees depth 2 and leaves the outer collection
                // alone, and depth goes back to 1.
                if (this.depth != 1)
                {
                    throw new Exception("Recursive atomic changes are not allowed!");
                }
                this.BeginCollectingEvents();
                change.Apply();
                foreach (IMergeable changeSet in this.changeSets)
                {
                    changeSet.Apply();
                }
                this.DispatchCollectedEvents();
            }
            finally
            {
                // Resets collection only for the outermost command, so a command that throws
                // midway does not leave the fields set and make the next BeginCollectingEvents
                // throw.
                if (this.depth == 1)
                {
                    this.changedTypes = null;
                    this.changedObjects = null;
                    this.changedProperties = null;
                    this.addedObjects = null;
                    this.removedObjects = null;
                }
                this.depth--;
                Monitor.Exit(this.LockToken);
            }
            // Runs outside the lock, so handlers may start new commands. It runs only when the
            // command completed without throwing.
            this.RunQueuedCalls();
        }

        /// <summary>
        /// Same three-phase command as ExecuteChange, but it applies the whole list in order within
        /// one atomic window, so all its events are merged into a single dispatch.
        /// </summary>
        public void ExecuteChanges(IList<IMergeable> changes)
        {
            try
            {
                Monitor.Enter(this.LockToken);
                this.depth = this.depth + 1;
                if (this.depth != 1)
                {
                    throw new Exception("Recursive atomic changes are not allowed!");
                }
                this.BeginCollectingEvents();
                foreach (IMergeable change in changes)
                {
                    change.Apply();
                }
                foreach (IMergeable changeSet in this.changeSets)
                {
                    changeSet.Apply();
                }
                this.DispatchCollectedEvents();
            }
            finally
            {
                if (this.depth == 1)
                {
                    this.changedTypes = null;
                    this.changedObjects = null;
                    this.changedProperties = null;
                    this.addedObjects = null;
                    this.removedObjects = null;
                }
                this.depth--;
                Monitor.Exit(this.LockToken);
            }
            this.RunQueuedCalls();
        }

        /// <summary>
        /// Holds the lock only to dequeue, then runs each call unlocked. The loop ends when the
        /// queue is empty, so calls queued by commands started from within handlers are drained by
        /// the same loop.
        /// </summary>
        private void RunQueuedCalls()
        {
            Object lockObject = default(Object);
            for (;;)
            {
                IQueuedCall call;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(lockObject = this.LockToken, ref lockTaken);
                    if (this.pendingCalls.Count == 0)
                    {
                        return;
                    }
                    call = this.pendingCalls.Dequeue();
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(lockObject);
                }
                call.Run();
            }
        }

        /// <summary>
        /// Takes the lock and keeps it until OnReleased, so the model cannot change while it is
        /// being cloned. Every tracked object must be IToggleable, or this releases the lock and
        /// throws before any object is opened. Open is called once per type entry and once more through the reference
        /// counts, so objects get several calls.
        /// </summary>
        protected override void OnAcquired()
        {
            // This acquisition is balanced by the Monitor.Exit in OnReleased, not within this
            // method.
            Monitor.Enter(this.LockToken);
            // This first pass checks every object before any Open happens, so a failure leaves
            // nothing opened.
            foreach (IDescribable item in this.referenceCounts.Keys)
            {
                if (!(item is IToggleable))
                {
                    Monitor.Exit(this.LockToken);
                    throw new Exception("Tried to clone a collection with an object that does not implement the IDeepCloneable interface: " + item);
                }
            }
            foreach (HashSet<IDescribable> set in this.objectsByType.Values)
            {
                foreach (IDescribable item in set)
                {
                    if (!(item is IToggleable))
                    {
                        throw new Exception("Tried to clone a collection with an object that does not implement the IDeepCloneable interface: " + item);
                    }
                    (item as IToggleable).Open();
                }
            }
            foreach (IDescribable item in this.referenceCounts.Keys)
            {
                if (!(item is IToggleable))
                {
                    throw new Exception("Tried to clone a collection with an object that does not implement the IDeepCloneable interface: " + item);
                }
                (item as IToggleable).Open();
            }
        }

        /// <summary>
        /// Closes objects along the same two paths that OnAcquired opened them, and then releases
        /// the lock OnAcquired took. It must only follow a successful OnAcquired on the same
        /// thread.
        /// </summary>
        protected override void OnReleased()
        {
            foreach (HashSet<IDescribable> set in this.objectsByType.Values)
            {
                foreach (IDescribable item in set)
                {
                    if (!(item is IToggleable))
                    {
                        throw new Exception("Tried to clone a collection with an object that does not implement the IDeepCloneable interface: " + item);
                    }
                    (item as IToggleable).Close();
                }
            }
            foreach (IDescribable item in this.referenceCounts.Keys)
            {
                if (!(item is IToggleable))
                {
                    throw new Exception("Tried to clone a collection with an object that does not implement the IDeepCloneable interface: " + item);
                }
                (item as IToggleable).Close();
            }
            Monitor.Exit(this.LockToken);
        }

        /// <summary>
        /// Uses the private constructor, so the clone does not subscribe to its record set here;
        /// InitializeValue adds that wiring.
        /// </summary>
        protected override object CreateValue()
        {
            return new ChangeTracker(false);
        }

        /// <summary>
        /// Rebuilds the clone's type index and reference counts from each object's Serialize
        /// result, using the shared context. The copies are subscribed to the clone's handlers, not
        /// this tracker's, so later events on the copies update only the clone. Handler tables,
        /// change sets and the queue are not copied.
        /// </summary>
        protected override void InitializeValue(object value, IDictionary<CloneContext, object> context)
        {
            ChangeTracker clone = (ChangeTracker)value;
            clone.records.RecordsAdded += new ChildrenHandler(clone.OnChildrenAdded);
            clone.records.RecordsRemoved += new ChildrenHandler(clone.OnChildrenRemoved);
            foreach (KeyValuePair<Type, HashSet<IDescribable>> entry in this.objectsByType)
            {
                clone.objectsByType[entry.Key] = new System.Collections.Generic.HashSet<IDescribable>(entry.Value.Select<IDescribable, IDescribable>(item => (IDescribable)(item as IToggleable).Serialize(context)));
            }
            foreach (KeyValuePair<IDescribable, int> entry in this.referenceCounts)
            {
                IDescribable copy = (IDescribable)(entry.Key as IToggleable).Serialize(context);
                clone.referenceCounts[copy] = entry.Value;
                copy.RecordsAdded += new ChildrenHandler(clone.OnChildrenAdded);
                copy.RecordsRemoved += new ChildrenHandler(clone.OnChildrenRemoved);
                copy.SetChanged += new ChangeHandler(clone.OnObjectPropertyChanged);
            }
        }

        /// <summary>
        /// Deferred callback types are queued under the lock and run later by RunQueuedCalls
        /// without it.
        /// </summary>
        private interface IQueuedCall
        {
            void Run();
        }

        private class CallbackCall : IQueuedCall
        {
            private readonly Signal callback;

            public CallbackCall(Signal callback)
            {
                this.callback = callback;
            }

            public void Run()
            {
                this.callback();
            }
        }

        private class BatchCall : IQueuedCall
        {
            private readonly ItemsHandler<object> handler;
            /// <summary>
            /// The live set collected for the command, handed to the handler as-is when the call
            /// runs.
            /// </summary>
            private readonly IEnumerable<object> items;

            public BatchCall(ItemsHandler<object> handler, IEnumerable<object> items)
            {
                this.handler = handler;
                this.items = items;
            }

            public void Run()
            {
                this.handler(this.items);
            }
        }

        private class PropertyBatchCall : IQueuedCall
        {
            private readonly PropertyChangedBatchHandler<object> handler;
            /// <summary>
            /// Each tuple pairs the changed object with the event arguments it raised.
            /// </summary>
            private readonly IEnumerable<Tuple<object, PropertyChangedEventArgs>> changes;

            public PropertyBatchCall(PropertyChangedBatchHandler<object> handler, IEnumerable<Tuple<object, PropertyChangedEventArgs>> changes)
            {
                this.handler = handler;
                this.changes = changes;
            }

            public void Run()
            {
                this.handler(this.changes);
            }
        }
    }
}
