/*
 * Shows only those entries of another environment whose value and name satisfy the predicate, both
 * when looking up a name and when listing names.
 */
namespace Engine.Scripting2;

internal class FilteredEnvironment<T>(IEnvironment<T> environment, Func<T, string, bool> predicate) : IEnvironment<T> {
    public Maybe<T> Get(string name) => environment.Get(name).Where(x => predicate(x, name));
    public IEnumerable<string> KnownNames() => environment.KnownNames().Where(n => Get(n).IsSome);
}
