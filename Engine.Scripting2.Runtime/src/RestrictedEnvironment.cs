/*
 * Environment view limited to the given names.
 */
namespace Engine.Scripting2.Runtime;

internal sealed class RestrictedEnvironment<T>(IEnvironment<T> source, IReadOnlyCollection<string> names) : IEnvironment<T>
{
    private readonly IEnvironment<T> _source = source;
    private readonly IReadOnlyCollection<string> _names = names;
    private readonly HashSet<string> _nameSet = names as HashSet<string> ?? [..names];
    
    public Maybe<T> Get(string name)
    {
        // When names is already a HashSet its comparer is kept, and TryGetValue yields the stored
        // spelling, so a case-insensitive set forwards the stored name to the source.
        if (!_nameSet.TryGetValue(name, out var actualName))
            return Maybe.None;
        return _source.Get(actualName);
    }

    public IEnumerable<string> KnownNames() => _names;
}
