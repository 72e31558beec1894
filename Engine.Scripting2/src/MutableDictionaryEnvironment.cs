#nullable disable
namespace Engine.Scripting2;

// An environment that is backed by a mutable dictionary, which returns its parent the value of the key is not
// present in the dictionary. Useful for creating declaration sets and as a generic mutable dictionary that still
// supports the environment protocol. 
public class MutableDictionaryEnvironment<T>
	: IMutableEnvironment<T>
{
	private readonly IEnvironment<T> _parent;
	/// <summary>
	/// Ordinal comparison makes names case-sensitive and culture-independent.
	/// </summary>
	private readonly Dictionary<string, T> _environment = new (StringComparer.Ordinal);
	
	public MutableDictionaryEnvironment(IEnvironment<T> parent)
	{
		_parent = parent;
	}

	public MutableDictionaryEnvironment() : this(EmptyEnvironment<T>.Instance) {}

	public Maybe<T> Get(string name)
	{
		return _environment.TryGetValue(name, out var result) ? result : _parent.Get(name);
	}

	/// <summary>
	/// Distinct drops names shadowed by a local write so each name is reported once.
	/// </summary>
	public IEnumerable<string> KnownNames() => _environment.Keys.Concat(_parent.KnownNames()).Distinct();

	public void Write(string key, T value)
	{
		// Overwrites any earlier value; the parent is never modified.
		_environment[key] = value;
	}
}
