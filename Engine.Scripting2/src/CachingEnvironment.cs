using System.Collections.Concurrent;

namespace Engine.Scripting2;

/// <summary>
/// Asks the inner environment once per name and keeps the answer, misses included.
/// </summary>
internal class CachingEnvironment<T>(IEnvironment<T> environment) : IEnvironment<T>
{
    private readonly ConcurrentDictionary<string, Maybe<T>> _cache = new();

    public Maybe<T> Get(string name) => _cache.GetOrAdd(name, environment.Get);

    public IEnumerable<string> KnownNames() => environment.KnownNames();
}
