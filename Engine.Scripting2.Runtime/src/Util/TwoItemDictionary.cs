/*
 * A read-only dictionary of exactly two entries with distinct keys, fixed at construction. Lookups
 * compare the requested key with the first key and then the second through IEquatable Equals.
 * Enumeration, Keys and Values always list the first entry before the second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Runtime.Util
{
    internal sealed class TwoItemDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue> where TKey : IEquatable<TKey>
    {
        private readonly TKey _firstKey;
        private readonly TValue _firstValue;
        private readonly TKey _secondKey;
        private readonly TValue _secondValue;

        public TwoItemDictionary(TKey firstKey, TValue firstValue, TKey secondKey, TValue secondValue)
        {
            // Equal keys are rejected so Count stays 2 and the second entry stays reachable; with
            // both keys the same, every lookup would stop at the first.
            if (firstKey.Equals(secondKey)) throw new ArgumentException("An item with the same key has already been added.", nameof(secondKey));
            _firstKey = firstKey;
            _firstValue = firstValue;
            _secondKey = secondKey;
            _secondValue = secondValue;
        }

        public TValue this[TKey key]
        {
            get
            {
                // Shares TryGetValue's matching and turns a miss into KeyNotFoundException.
                if (!TryGetValue(key, out var value)) throw new KeyNotFoundException();
                return value;
            }
        }

        public IEnumerable<TKey> Keys
        {
            get
            {
                yield return _firstKey;
                yield return _secondKey;
            }
        }

        public IEnumerable<TValue> Values
        {
            get
            {
                yield return _firstValue;
                yield return _secondValue;
            }
        }

        public int Count
        {
            get { return 2; }
        }

        public bool ContainsKey(TKey key)
        {
            return key.Equals(_firstKey) || key.Equals(_secondKey);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            yield return new KeyValuePair<TKey, TValue>(_firstKey, _firstValue);
            yield return new KeyValuePair<TKey, TValue>(_secondKey, _secondValue);
        }

        public bool TryGetValue(TKey key, [NotNullWhen(true)] out TValue value)
        {
            if (key.Equals(_firstKey))
            {
                value = _firstValue;
                return true;
            }
            if (key.Equals(_secondKey))
            {
                value = _secondValue;
                return true;
            }

            // On a miss the out value is the type's default.
            value = default(TValue);
            return false;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator hands back the generic one, so both give the same two
            // pairs in the same order.
            return GetEnumerator();
        }
    }
}
