#nullable disable
namespace Engine.Scripting2;

// An environment that lazily applies the given mapping function (with the name of the symbol in the original
// environment as the first parameter) when resolving symbols in the original environment when they are referenced.
// Does not resolve or eagerly map symbols on its own unless requested to (via Get(name) or KnownNames respectively).
internal class MappedEnvironment<T, U> : IEnvironment<U>
{
	private readonly IEnvironment<T> _original;
	private readonly Func<string, T, U> _mapping;
	
	public MappedEnvironment(IEnvironment<T> original, Func<string, T, U> mapping)
	{
		_original = original;
		_mapping = mapping;
	}

	public Maybe<U> Get(string name)
	{
		// The mapping runs on every Get and is never cached; wrap with Cache() if it is costly or
		// has side effects.
		if (_original.Get(name).TryGetValue(out var original))
		{
			return _mapping(name, original);
		}

		return Maybe.None;
	}

	public IEnumerable<string> KnownNames()
	{
		// Names are passed through unmapped, including ones whose Get would return None.
		return _original.KnownNames();
	}
}
