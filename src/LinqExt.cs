/*
 * Picks the element with the smallest or largest key from a sequence, and compares two sequences
 * by a projected key. Minimum and Maximum use the default comparer. MinimumBy and MaximumBy check
 * their arguments for null and turn the comparer into a strict test. Both feed one single-pass
 * scan, which keeps the current best element and replaces it only when the test holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaTia
{
    public static class LinqExt
    {
        public static TSource Minimum<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return MinimumBy(source, selector, Comparer<TKey>.Default);
        }
        public static TSource Maximum<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return MaximumBy(source, selector, Comparer<TKey>.Default);
        }
        public static TSource MinimumBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            CheckPreconditions(source, selector, comparer);
            // The strict test keeps the first of equal minimal keys: keys 3, 1, 1 return the
            // element at position 1.
            Func<TKey, TKey, bool> lessThan = (key1, key2) => comparer.Compare(key1, key2) < 0;
            return MinimumBy_(source, selector, lessThan);
        }
        public static TSource MaximumBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            CheckPreconditions(source, selector, comparer);
            Func<TKey, TKey, bool> greaterThanFunc = (key1, key2) =>
            {
                var greaterThan = comparer.Compare(key1, key2) > 0;
                return greaterThan;
            };
            // Reuses the minimum scan with a greater-than test, so the first of several equal
            // maximal elements wins.
            return MinimumBy_(source, selector, greaterThanFunc);
        }
        public static Boolean AlmostEquals<T, TKey>(this IEnumerable<T> value, IEnumerable<T> other, Func<T, TKey> selector)
        {
            var valueArray = value.ToArray();
            var otherArray = other.ToArray();
            // Only the first valueArray.Length items of other are compared; surplus items in other
            // are ignored.
            if (otherArray.Length < valueArray.Length)
            {
                throw new ArgumentException("The second list has not enough items to compare.");
            }
            // True when no position has differing keys; two empty sequences compare equal.
            return !
                valueArray.Where((item, index) => !selector(item).Equals(selector(otherArray[index])))
                    .Any();
        }
        public static TSource MinimumBy_<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, Func<TKey, TKey, bool> lessThan)
        {
            // The using block disposes the enumerator even when the selector or the comparison
            // throws.
            using (var sourceIterator = source.GetEnumerator())
            {
                return MinBy_(selector, lessThan, sourceIterator);
            }
        }
        private static TSource MinBy_<TSource, TKey>(Func<TSource, TKey> selector, Func<TKey, TKey, bool> lessThan, IEnumerator<TSource> sourceIterator)
        {
            // An empty sequence throws instead of returning a default element.
            if (!sourceIterator.MoveNext())
            {
                throw new ArgumentException("Sequence was empty");
            }
            var minValue = sourceIterator.Current;
            var minKey = selector(minValue);
            while (sourceIterator.MoveNext())
            {
                var candidateValue = sourceIterator.Current;
                var candidateProjected = selector(candidateValue);
                if (lessThan(candidateProjected, minKey))
                {
                    minValue = candidateValue;
                    minKey = candidateProjected;
                }
            }
            return minValue;
        }
        private static void CheckPreconditions<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            Guard.ThrowIfNullNamed(source, "source");
            Guard.ThrowIfNullNamed(selector, "selector");
            Guard.ThrowIfNullNamed(comparer, "comparer");
        }
    }
}
