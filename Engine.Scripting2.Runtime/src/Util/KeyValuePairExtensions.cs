/*
 * Maps a key-value pair's value through an asynchronous selector and returns a new pair with the
 * same key and the awaited result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Engine.Scripting2.Runtime.Util;

internal static class KeyValuePairExtensions
{
    public static async ValueTask<KeyValuePair<TKey, TNewValue>> SelectAwaitValue<TKey, TValue, TNewValue>(
        this KeyValuePair<TKey, TValue> pair,
        Func<TValue, ValueTask<TNewValue>> selector)
    {
        return new KeyValuePair<TKey, TNewValue>(pair.Key, await selector(pair.Value));
    }
}
