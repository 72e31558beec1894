#nullable disable
namespace Engine.Scripting2;

// An environment that delegates requests to its child environment, which may be replaced after the parent environment
// is constructed and opaquely passed around elsewhere. This is used to delay interpretation of environment bindings
// until the link evaluation phase.
public class ReplaceableEnvironment<T> : IEnvironment<T>
{
	/// <summary>
	/// Starts as None, so before ReplaceEnv every lookup misses and KnownNames is empty.
	/// </summary>
	private Maybe<IEnvironment<T>> _environment;

	public Maybe<T> Get(string name) => _environment.TryGetValue(out var env) ? env.Get(name) : Maybe.None;

	public IEnumerable<string> KnownNames() => _environment.TryGetValue(out var env) ? env.KnownNames() : Enumerable.Empty<string>();

	public void ReplaceEnv(IEnvironment<T> env)
	{
		// Can be called again; later lookups see the latest environment, including ones already
		// captured by other chains.
		_environment = new Maybe<IEnvironment<T>>(env);
	}
}
