/*
 * An immutable pair of a key and an index with value equality, usable as a dictionary or set key.
 * Equals and GetHashCode both use the default equality comparers of the two type arguments, so
 * equal pairs always hash alike.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BrivaTia
{
    internal sealed class ParadigmTuple<TKey, TIndex>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TKey _key;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TIndex _index;

        [System.Diagnostics.DebuggerHidden]
        public ParadigmTuple(TKey key, TIndex index)
        {
            _key = key;
            _index = index;
        }
        public TKey Key
        {
            get
            {
                return _key;
            }
        }
        public TIndex Index
        {
            get
            {
                return _index;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            var builder = new StringBuilder();
            // Produces text such as "{ Key = a, Index = 3 }".
            builder.Append("{ Key = ");
            builder.Append(_key);
            builder.Append(", Index = ");
            builder.Append(_index);
            builder.Append(" }");
            return builder.ToString();
        }
        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // The type test rejects null and any object of another type, including pairs with
            // other type arguments.
            var tuple = value as ParadigmTuple<TKey, TIndex>;
            if (tuple == null)
                return false;
            return EqualityComparer<TKey>.Default.Equals(_key, tuple._key) && EqualityComparer<TIndex>.Default.Equals(_index, tuple._index);
        }
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // The seed is multiplied, the key hash is added, and the result is multiplied again
            // before the index hash is added. The key hash therefore carries one more
            // multiplication than the index hash.
            var num = 627013154;
            num = -1521134295 * num + EqualityComparer<TKey>.Default.GetHashCode(_key);
            num = -1521134295 * num + EqualityComparer<TIndex>.Default.GetHashCode(_index);
            return num;
        }
    }
}
