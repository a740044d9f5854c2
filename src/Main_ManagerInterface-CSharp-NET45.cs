/*
 * Exposes a change tracker's notifications about objects of one reference type as typed events,
 * and keeps a set of records whose additions and removals run as deferred operations.
 * ContextBinding registers five delegate holders with its ChangeTracker under typeof(T0). Each
 * holder forwards to a private Raise method that casts the untyped items to T0 and fires the
 * matching public event. Initialize and LoadAll call the tracker's Enter and Exit, and cloning
 * gives the copy a serialized tracker with the copy's own handlers registered. RecordSet changes
 * its contents only when an operation from BeginAdd or BeginRemove is applied, and it reports only
 * the records that actually changed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
namespace BrivaTia
{
    public sealed class ContextBinding<T0> : LockableResource where T0 : class
    {
        /// <summary>
        /// Runs once per instance, and the flag is set before registration. A second call therefore
        /// returns at once, even if the first one threw partway.
        /// </summary>
        public void Initialize() {
            if (this.initialized)
                return;
            this.initialized = true;
            this.changeTracker.Enter();
            try {
                this.changeTracker.RegisterObjectHandler(typeof (T0), objectHandler);
                this.changeTracker.RegisterObjectBatchHandler(typeof (T0), objectBatchHandler);
                this.changeTracker.RegisterPropertyBatchHandler(typeof (T0), propertyBatchHandler);
                this.changeTracker.RegisterAddedHandler(typeof (T0), addedHandler);
                this.changeTracker.RegisterRemovedHandler(typeof (T0), removedHandler);
                // Reports the dependents the tracker already holds as insertions, so a subscriber
                // attached before Initialize sees existing objects as well as later additions.
                this.RaiseInserted(this.changeTracker.GetDependents(typeof (T0)));
            } finally { this.changeTracker.Exit(); }
        }
        /// <summary>
        /// The constructor maps objectHandler to IsEnabled, objectBatchHandler to Updated,
        /// addedHandler to Inserted and removedHandler to Deleted, and the same holder instances go
        /// to every registration call.
        /// </summary>
        private readonly ValueHolder<Signal> objectHandler;
        private readonly ValueHolder<ItemsHandler<object>> objectBatchHandler;
        private readonly ValueHolder<ItemsHandler<object>> addedHandler;
        private readonly ValueHolder<ItemsHandler<object>> removedHandler;
        private readonly ValueHolder<PropertyChangedBatchHandler<object>> propertyBatchHandler;
        public event ItemsHandler<T0> Inserted;
        public event ItemsHandler<T0> Updated;
        public event ItemsHandler<T0> Deleted;
        public event Signal IsEnabled;
        public event PropertyChangedBatchHandler<T0> PropertyChanged;
        /// <summary>
        /// Each dependent is cast to IDescribable and then to T0, so one that is neither throws
        /// InvalidCastException when ToList enumerates the query.
        /// </summary>
        public System.Collections.Generic.IList<T0> LoadAll() {
            this.changeTracker.Enter();
            var objects = this.changeTracker.GetDependents(typeof (T0)).Cast<IDescribable>().Select(castRecord);
            this.changeTracker.Exit();
            return objects.ToList();
        }
        private void RaiseInserted(System.Collections.Generic.IEnumerable<object> items) {
            // Copying the event to a local means an unsubscribe between the null check and the
            // call cannot cause a NullReferenceException. With no subscribers, the items are never
            // enumerated.
            var handler = Inserted;
            if (handler != null)
                handler(items.Cast<T0>().Select(selectInserted));
        }
        private void RaiseUpdated(System.Collections.Generic.IEnumerable<object> items) {
            var handler = Updated;
            if (handler != null)
                handler(items.Cast<T0>().Select(selectUpdated));
        }
        private void RaiseDeleted(System.Collections.Generic.IEnumerable<object> items) {
            var handler = Deleted;
            if (handler != null)
                handler(items.Cast<T0>().Select(selectDeleted));
        }
        /// <summary>
        /// Pairs reach handlers lazily as Tuple&lt;T0, PropertyChangedEventArgs&gt;, so every
        /// enumeration by a subscriber casts and allocates again.
        /// </summary>
        private void RaisePropertyChanged(System.Collections.Generic.IEnumerable<System.Tuple<object, System.ComponentModel.PropertyChangedEventArgs>> changes) {
            var handler = PropertyChanged;
            if (handler != null)
                handler(changes.Cast<Tuple<object, PropertyChangedEventArgs>>().Select(castPropertyChange));
        }
        private void RaiseIsEnabled() {
            var handler = IsEnabled;
            if (handler != null)
                handler();
        }

        /// <summary>
        /// Supplies the blank instance, with a null tracker, that InitializeValue fills in during
        /// cloning.
        /// </summary>
        protected override object CreateValue() {
            return new ContextBinding<T0>();
        }
        protected override void InitializeValue(object target, System.Collections.Generic.IDictionary<CloneContext, object> context) {
            ContextBinding<T0> clone;
            clone = (ContextBinding<T0>)target;
            // The clone takes the tracker that Serialize returns for the shared context and
            // registers its own holders there, so its events come from that tracker and not this
            // one. Its initialized flag stays false, and no Inserted is raised.
            clone.changeTracker = (ChangeTracker)this.changeTracker.Serialize(context);
            clone.changeTracker.RegisterObjectHandler(typeof (T0), clone.objectHandler);
            clone.changeTracker.RegisterObjectBatchHandler(typeof (T0), clone.objectBatchHandler);
            clone.changeTracker.RegisterPropertyBatchHandler(typeof (T0), clone.propertyBatchHandler);
            clone.changeTracker.RegisterAddedHandler(typeof (T0), clone.addedHandler);
            clone.changeTracker.RegisterRemovedHandler(typeof (T0), clone.removedHandler);
        }
        /// <summary>
        /// Acquiring and releasing the binding opens and closes the tracker it holds.
        /// </summary>
        protected override void OnAcquired() {
            ((LockableResource)this.changeTracker).Open();
        }
        protected override void OnReleased() {
            this.changeTracker.Close();
        }
        private ChangeTracker changeTracker;
        private bool initialized;
        /// <summary>
        /// Cached static delegates mean the Raise methods and LoadAll allocate no new lambda per
        /// call; each one casts or passes its item through.
        /// </summary>
        private static readonly System.Func<IDescribable, T0> castRecord = record => (T0)record;
        private static readonly System.Func<T0, T0> selectInserted = item => item;
        private static readonly System.Func<T0, T0> selectUpdated = item => item;
        private static readonly System.Func<T0, T0> selectDeleted = item => item;
        private static readonly System.Func<System.Tuple<object, PropertyChangedEventArgs>, System.Tuple<T0, PropertyChangedEventArgs>> castPropertyChange = change => new Tuple<T0, PropertyChangedEventArgs>((T0)change.Item1, change.Item2);
        /// <summary>
        /// Binds the five holders to this instance's Raise methods; nothing is registered with the
        /// tracker until Initialize runs, or InitializeValue on a clone.
        /// </summary>
        internal ContextBinding(ChangeTracker changeTracker) {
            this.objectHandler = new ValueHolder<Signal>(this.RaiseIsEnabled);
            this.objectBatchHandler = new ValueHolder<ItemsHandler<object>>(this.RaiseUpdated);
            this.addedHandler = new ValueHolder<ItemsHandler<object>>(this.RaiseInserted);
            this.removedHandler = new ValueHolder<ItemsHandler<object>>(this.RaiseDeleted);
            this.propertyBatchHandler = new ValueHolder<PropertyChangedBatchHandler<object>>(this.RaisePropertyChanged);
            this.changeTracker = changeTracker;
        }
        private ContextBinding() : this(null) {
        }
    }
    internal class RecordSet : IDescribable
    {
        /// <summary>
        /// Returns an operation that has not touched the set yet; records change only when it is
        /// applied.
        /// </summary>
        public IMergeable BeginAdd(System.Collections.Generic.IEnumerable<IDescribable> items) {
            return new RecordSetOperation(this, items, true);
        }

        public IMergeable BeginRemove(System.Collections.Generic.IEnumerable<IDescribable> items) {
            return new RecordSetOperation(this, items, false);
        }

        /// <summary>
        /// Example: with records {a, b} and items [b, c, c], the set dedupes to {b, c} and drops b
        /// as already present. It then stores c and raises RecordsAdded with just {c}.
        /// </summary>
        private void AddRecords(System.Collections.Generic.IEnumerable<IDescribable> items) {
            var entered = new System.Collections.Generic.HashSet<IDescribable>();
            entered.UnionWith(items);
            entered.ExceptWith(records);
            records.UnionWith(entered);
            // An empty or fully duplicate input changes nothing and raises no event.
            if (entered.Count > 0)
                RaiseRecordsAdded(entered);
        }

        /// <summary>
        /// Example: with records {a, b, c} and items [c, d], only c is present, so c is removed and
        /// RecordsRemoved gets {c}; d is ignored.
        /// </summary>
        private void RemoveRecords(System.Collections.Generic.IEnumerable<IDescribable> items) {
            var leaved = new System.Collections.Generic.HashSet<IDescribable>();
            leaved.UnionWith(items);
            leaved.IntersectWith(records);
            records.ExceptWith(leaved);
            if (leaved.Count > 0)
                RaiseRecordsRemoved(leaved);
        }

        private void RaiseRecordsAdded(System.Collections.Generic.IEnumerable<IDescribable> items) {
            var handler = RecordsAdded;
            if (handler != null)
                handler(this, items);
        }

        private void RaiseRecordsRemoved(System.Collections.Generic.IEnumerable<IDescribable> items) {
            var handler = RecordsRemoved;
            if (handler != null)
                handler(this, items);
        }
        public event ChildrenHandler RecordsAdded;
        public event ChildrenHandler RecordsRemoved;
        public event ChangeHandler SetChanged;
        public System.Collections.Generic.IEnumerable<System.Type> GetTypes() {
            return types;
        }

        public System.Collections.Generic.IEnumerable<IDescribable> GetChildren() {
            return records;
        }

        private readonly System.Collections.Generic.HashSet<IDescribable> records = new System.Collections.Generic.HashSet<IDescribable>();
        private readonly System.Collections.Generic.List<Type> types = new System.Collections.Generic.List<Type>();
        /// <summary>
        /// Apply, Rollback and Commit all end in the private Apply, which calls the owner's
        /// AddRecords or RemoveRecords. Applying twice has no further effect, because those methods
        /// skip records already present or absent.
        /// </summary>
        private class RecordSetOperation : IMergeable {
            public bool IsSupported {
                get {
                    return true;
                }
            }

            public void Rollback() {
                this.Apply(false);
            }

            /// <summary>
            /// Carries the operation out: with commit false the xor below adds for an addition and
            /// removes for a removal, so this is Rollback, not Commit.
            /// </summary>
            public void Apply() {
                this.Rollback();
            }

            /// <summary>
            /// Always throws NotSupportedException, although IsSupported reports true.
            /// </summary>
            public IMergeable Merge(IMergeable other) {
                throw new NotSupportedException("Record set operations are not merged.");
            }

            /// <summary>
            /// With commit true the xor is false for an addition and true for a removal, so Commit
            /// calls RemoveRecords for an addition and AddRecords for a removal.
            /// </summary>
            public void Commit() {
                this.Apply(true);
            }

            private void Apply(bool commit) {
                // check xor..
                if (isAddition ^ commit)
                    owner.AddRecords(items);
                else
                    owner.RemoveRecords(items);
            }

            /// <summary>
            /// Because of ToList, later changes to the caller's sequence do not reach the
            /// operation, and a null sequence throws ArgumentNullException here.
            /// </summary>
            public RecordSetOperation(RecordSet owner, System.Collections.Generic.IEnumerable<IDescribable> items, bool isAddition) {
                // make local copy to be sure it's realized once only..
                this.items = items.ToList();
                this.isAddition = isAddition;
                this.owner = owner;
            }
            private readonly System.Collections.Generic.IEnumerable<IDescribable> items;
            private readonly bool isAddition;
            private readonly RecordSet owner;
        }
        public RecordSet() {
        }
    }
}
