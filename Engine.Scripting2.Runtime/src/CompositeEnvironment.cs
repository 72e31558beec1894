namespace Engine.Scripting2.Runtime;

/// <summary>
/// Several environments read as one: a name resolves in the first environment that knows it, so
/// earlier environments win over later ones.
/// </summary>
internal sealed class CompositeEnvironment<T>(IReadOnlyList<IEnvironment<T>> environments) : IEnvironment<T>
{
    public Maybe<T> Get(string name)
    {
        foreach (var environment in environments)
        {
            var value = environment.Get(name);
            if (value.IsSome)
            {
                return value;
            }
        }

        return Maybe.None;
    }

    public IEnumerable<string> KnownNames() => environments.SelectMany(e => e.KnownNames()).Distinct();
}
