/*
 * A read-only dictionary holding exactly one entry, fixed at construction. Every lookup compares
 * the requested key with the stored one through IEquatable Equals, and enumeration, Keys and
 * Values each yield that single entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Runtime.Util;

internal class SingletonDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue> where TKey : IEquatable<TKey>
{
    private readonly TKey _key;
    private readonly TValue _value;

    public SingletonDictionary(TKey key, TValue value)
    {
        _key = key;
        _value = value;
    }

    public TValue this[TKey key]
    {
        get
        {
            // Any key other than the stored one throws KeyNotFoundException, as a regular
            // dictionary would.
            if (!key.Equals(_key)) throw new KeyNotFoundException();
            return _value;
        }
    }

    public IEnumerable<TKey> Keys
    {
        get { yield return _key; }
    }

    public IEnumerable<TValue> Values
    {
        get { yield return _value; }
    }

    public int Count
    {
        get { return 1; }
    }

    public bool ContainsKey(TKey key)
    {
        return key.Equals(_key);
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        yield return new KeyValuePair<TKey, TValue>(_key, _value);
    }

    public bool TryGetValue(TKey key, [NotNullWhen(true)] out TValue value)
    {
        if (key.Equals(_key))
        {
            value = _value;
            return true;
        }

        // On a miss the out value is the type's default, for example null for reference types or 0
        // for int.
        value = default(TValue);
        return false;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        yield return new KeyValuePair<TKey, TValue>(_key, _value);
    }
}
