#nullable disable
namespace Engine.Scripting2;

// An environment that only returns a single value with the associated single key, and returns None for all other
// requests. Used primarily to lazily provide outer record values to functions, and prevent collection
// materialization. 
public class SingletonEnvironment<T> : IEnvironment<T>
{
	private readonly string _name;
	private readonly T _value;

	public SingletonEnvironment(string name, T value)
	{
		_name = name;
		_value = value;
	}
	
	/// <summary>
	/// Ordinal string equality; any other name misses.
	/// </summary>
	public Maybe<T> Get(string name) => name == _name ? _value : Maybe.None;

	public IEnumerable<string> KnownNames()
	{
		yield return _name;
	}
}
