/*
 * Lookups treat an entry whose value has been collected the same as a missing key.
 */
using System.Collections.Generic;

namespace BrivaTia
{
    /// <summary>
    /// Dictionary that holds its values by weak reference.
    /// </summary>
    public class WeakValueDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, System.WeakReference> entries = new Dictionary<TKey, System.WeakReference>();

        public void Add(TKey key, TValue value)
        {
            // The indexer overwrites any entry already stored under this key.
            this.entries[key] = new System.WeakReference(value);
        }

        public bool TryGet(TKey key, out TValue value)
        {
            System.WeakReference reference;
            // An entry whose target was collected stays in the map until Clear, but TryGet returns
            // false and the default value for it.
            if (this.entries.TryGetValue(key, out reference))
                if (TryGetTarget(out value, reference))
                    return true;

            value = default(TValue);
            return false;
        }

        private static bool TryGetTarget (out TValue value , System.WeakReference reference)
        {
            value = default(TValue);
            var target = reference.Target;
            if (target != null)
            {
                // The cast relies on Add being the only way references are stored, so every target
                // is a TValue.
                value = (TValue)target;
                return true;
            }
            return false;
        }

        public void Clear()
        {
            this.entries.Clear();
        }
    }
}
