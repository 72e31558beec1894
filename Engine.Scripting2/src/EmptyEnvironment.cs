/*
 * Provides one shared environment with no entries: every lookup returns none and no names are
 * listed.
 */
namespace Engine.Scripting2;

public class EmptyEnvironment<T> : IEnvironment<T> {
    public static IEnvironment<T> Instance { get; } = new EmptyEnvironment<T>();

    private EmptyEnvironment() { }

    private static readonly Maybe<T> None = Maybe.None;

    public Maybe<T> Get(string name) => None;

    public IEnumerable<string> KnownNames() => Enumerable.Empty<string>();
}
