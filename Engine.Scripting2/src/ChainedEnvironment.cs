namespace Engine.Scripting2;

/// <summary>
/// Looks a name up in the first environment and, when it is not there, in the second, so the
/// first one's names shadow the second one's.
/// </summary>
internal class ChainedEnvironment<T>(IEnvironment<T> first, IEnvironment<T> second) : IEnvironment<T>
{
    public Maybe<T> Get(string name)
    {
        var value = first.Get(name);
        return value.IsSome ? value : second.Get(name);
    }

    public IEnumerable<string> KnownNames() => first.KnownNames().Concat(second.KnownNames()).Distinct();
}
