namespace Engine.Scripting2;

/// <summary>
/// An environment over a dictionary. A sealed dictionary no longer changes, so its names are
/// listed once; an unsealed one is read live, so names added later resolve too.
/// </summary>
internal class DictionaryEnvironment<T>(IReadOnlyDictionary<string, T> dictionary, bool isSealed = true) : IEnvironment<T>
{
    private string[]? _names;

    public Maybe<T> Get(string name) => dictionary.TryGetValue(name, out var value) ? value : Maybe.None;

    public IEnumerable<string> KnownNames()
    {
        if (!isSealed)
            return dictionary.Keys;
        return _names ??= dictionary.Keys.ToArray();
    }
}
