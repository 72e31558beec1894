/*
 * Name-to-value environment that stores either computed values or thunks, and forces a thunk the
 * first time its name is read, caching the result. Unknown names, and thunks that force to None,
 * are looked up in the parent. A per-thread set of names being forced stops a thunk that reads its
 * own name from recursing.
 */
using System.Linq;

namespace Engine.Scripting2.Runtime.Lazy;

internal sealed class LazyValueEnvironment : IMutableEnvironment<Value>
{
    [ThreadStatic]
    private static HashSet<(LazyValueEnvironment Env, string Name)>? _forcingOnThread;

    private readonly IEnvironment<Value> _parent;
    private readonly object _gate = new();
    private readonly Dictionary<string, Maybe<Value>> _values = new();
    private readonly Dictionary<string, ILazyValueThunk> _thunks = new();

    public LazyValueEnvironment(IEnvironment<Value> parent)
    {
        _parent = parent;
    }

    public Maybe<Value> Get(string name)
    {
        ILazyValueThunk? thunk;
        lock (_gate)
        {
            if (_values.TryGetValue(name, out var known))
            {
                return known.IsSome ? known : _parent.Get(name);
            }

            if (!_thunks.TryGetValue(name, out thunk))
            {
                return _parent.Get(name);
            }
        }

        var forcing = _forcingOnThread ??= [];
        if (!forcing.Add((this, name)))
        {
            // Re-entered while this name is being forced on the same thread, so answer from the
            // parent instead of forcing again.
            return _parent.Get(name);
        }
        try
        {
            // Forced outside the lock so other threads are not blocked while the thunk runs.
            var forced = thunk.Force();
            lock (_gate)
            {
                // A None result is cached too, so the thunk never runs again and later reads go
                // straight to the parent.
                _values[name] = forced;
                _thunks.Remove(name);
            }

            return forced.IsSome ? forced : _parent.Get(name);
        }
        finally
        {
            forcing.Remove((this, name));
        }
    }

    public IEnumerable<string> KnownNames()
    {
        string[] lazyNames;
        lock (_gate)
        {
            lazyNames = _values.Where(kv => kv.Value.IsSome).Select(kv => kv.Key)
                .Concat(_thunks.Where(kv => kv.Value.IncludeInKnownNames).Select(kv => kv.Key))
                .ToArray();
        }
        return lazyNames.Concat(_parent.KnownNames());
    }

    public void Write(string key, Value value)
    {
        lock (_gate)
        {
            // Writing either kind of entry removes the other, so the latest write for a key wins.
            _thunks.Remove(key);
            _values[key] = Maybe.Some(value);
        }
    }

    public void WriteLazy(string key, ILazyValueThunk thunk)
    {
        lock (_gate)
        {
            _values.Remove(key);
            _thunks[key] = thunk;
        }
    }
}
