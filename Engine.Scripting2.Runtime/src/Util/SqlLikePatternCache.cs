/*
 * Keeps a process-wide, size-bounded cache of compiled LIKE patterns, keyed by pattern text. Get
 * reads without a lock, using the concurrent dictionary and a last-accessed shortcut. Add and
 * MaxCacheSize changes lock on the dictionary object, which also guards CacheList, an indexable
 * list of the same nodes used for eviction. Each dictionary hit or insert stamps its node one
 * above the last-accessed node's stamp, and eviction drops the lowest stamp it examines.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Engine.Scripting2.Runtime.Util;

internal static class SqlLikePatternCache
{
    private const int DefaultMaxCacheSize = 50;
    /// <summary>
    /// Caches up to this size are fully scanned on eviction; larger ones sample this many random
    /// slots instead.
    /// </summary>
    private const int MaxExamineOnDrop = 30;

    private static readonly ConcurrentDictionary<string, Node> CacheDictionary =
        new ConcurrentDictionary<string, Node>(concurrencyLevel: 1, capacity: 31);
    private static readonly List<Node> CacheList = new List<Node>(DefaultMaxCacheSize);
    private static readonly System.Random Random = new System.Random();
        
    /// <summary>
    /// Get answers a repeat of the latest key from here without touching the dictionary.
    /// </summary>
    private static volatile Node _lastAccessed;
    private static int _maxCacheSize = DefaultMaxCacheSize;
    private static object SyncObj => CacheDictionary;

    public static int MaxCacheSize
    {
        get { lock (SyncObj) { return _maxCacheSize; } }
        // Zero clears everything. A smaller size cuts CacheList from that index onward and removes
        // those keys; for example, 15 nodes shrunk to 10 lose indexes 10 to 14. _lastAccessed is
        // reset to the first node because it may have been removed.
        set
        {
            lock (SyncObj)
            {
                _maxCacheSize = value;
                if (value == 0)
                {
                    CacheDictionary.Clear();
                    CacheList.Clear();
                    _lastAccessed = null;
                }
                else
                {
                    if (value < CacheList.Count)
                    {
                        _lastAccessed = CacheList[0];
                        for (int ii = value; ii < CacheList.Count; ii++) CacheDictionary.TryRemove(CacheList[ii].Key, out _);
                        CacheList.RemoveRange(value, CacheList.Count - value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Two threads missing the same key may both compile it. Add keeps the first stored node and
    /// ignores the second, though each caller still returns its own compiled pattern.
    /// </summary>
    public static SqlLikePattern GetOrAdd(string pattern)
    {
        var result = Get(pattern);
        if (result == null)
        {
            result = SqlLikePatternCompiler.InternalCompile(pattern);
            Add(pattern, result);
        }
        return result;
    }

    private static SqlLikePattern Get(string key)
    {
        long stamp = 0;
        var last = _lastAccessed;
        if (last != null)
        {
            if (key.Equals(last.Key))
            {
                return last.Pattern;
            }
            stamp = Volatile.Read(ref last.LastAccessStamp);
        }
            
        // If the last-accessed node has stamp 7, a hit here is stamped 8; with no last-accessed
        // node the hit gets 1.
        if (_maxCacheSize != 0 && CacheDictionary.TryGetValue(key, out var node))
        {
            // this does not need to be thread safe -- slight inaccuracies are acceptable
            Volatile.Write(ref node.LastAccessStamp, stamp + 1);
            _lastAccessed = node;
            return node.Pattern;
        }
        return null;
    }

    private static void Add(string key, SqlLikePattern pattern)
    {
        lock (SyncObj)
        {
            if (_maxCacheSize == 0) return;
            if (CacheDictionary.TryGetValue(key, out _)) return;
            if (CacheList.Count == _maxCacheSize) // drop one item
            {
                bool bulk;
                int examine;
                if (_maxCacheSize <= MaxExamineOnDrop)
                {
                    examine = CacheList.Count;
                    bulk = false;
                }
                else
                {
                    examine = MaxExamineOnDrop;
                    bulk = true;
                }
                // Small caches scan every slot from index 0, so on equal stamps the lowest index
                // is dropped. Large caches start from a random slot and draw 29 more, where
                // repeats are possible.
                var random = bulk ? Random.Next(CacheList.Count) : 0;
                // we must not ignore the initial random assignment or we'll solely rely on randomness
                var dropStamp = Volatile.Read(ref CacheList[random].LastAccessStamp);
                for (int ii = 1; ii < examine; ii++)
                {
                    var next = bulk ? Random.Next(CacheList.Count) : ii;
                    // we'll drop the first item with the lowest stamp
                    // (most likely item to be overwritten before it is accessed)
                    var nextStamp = Volatile.Read(ref CacheList[next].LastAccessStamp);
                    if (nextStamp < dropStamp)
                    {
                        random = next;
                        dropStamp = nextStamp;
                    }
                }
                CacheDictionary.TryRemove(CacheList[random].Key, out _);
                // Moves the last node into the victim's slot before removing the tail, so removal
                // never shifts the list.
                CacheList[random] = CacheList[CacheList.Count - 1];
                CacheList.RemoveAt(CacheList.Count - 1);
            }
            var node = new Node(key, pattern);
            var last = _lastAccessed;

            if (last != null)
            {
                node.LastAccessStamp = Volatile.Read(ref last.LastAccessStamp) + 1;
            }
            _lastAccessed = node;
            CacheList.Add(node);
            CacheDictionary.TryAdd(key, node);
        }
    }

    private sealed class Node
    {
        public readonly string Key;
        public readonly SqlLikePattern Pattern;
        public long LastAccessStamp;

        public Node(string key, SqlLikePattern pattern)
        {
            Key = key;
            Pattern = pattern;
        }
    }
}
