/*
 * Mutable scope layered over a parent environment: writes land only in the local dictionary, and
 * lookups try it before the parent, so local names shadow outer ones.
 */
namespace Engine.Scripting2.Runtime;

internal class RuntimeEnvironment(IEnvironment<Value> parent) : IMutableEnvironment<Value>
{
    public static RuntimeEnvironment Empty(IEnvironment<Value> parent) => new(parent);

    private readonly Dictionary<string, Value> _dictionary = new();
    
    public Maybe<Value> Get(string name) => _dictionary.TryGetValue(name, out var result)
        ? new(result)
        : parent.Get(name);

    /// <summary>
    /// A shadowed name is listed twice, once from each layer.
    /// </summary>
    public IEnumerable<string> KnownNames() => _dictionary.Keys.Concat(parent.KnownNames());

    public void Write(string key, Value value) => _dictionary[key] = value;
}

internal static class RunTimeExtensions
{
    public static void OverwriteFromRecord(this RuntimeEnvironment environment, Record record)
    {
        foreach (var member in record.Members)
            environment.Write(member.Key, member.Value);
    }
}
