#nullable disable
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2;

// A dictionary that is specialized to hold the values of an object's fields that are already present as an array.
// Enables concrete implementations of InterpretedValue for objects of a known type to store their values in a standard
// form and not require key materialization just to access their fields from user code.
public class PositionalDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
{
	private readonly IReadOnlyList<TValue> _values;
	private readonly IReadOnlyDictionary<TKey, int> _positionMap;

	/// <summary>
	/// Every index in positionMap must be a valid index into values, or lookups throw.
	/// </summary>
	public PositionalDictionary(IReadOnlyList<TValue> values, IReadOnlyDictionary<TKey, int> positionMap)
	{
		_positionMap = positionMap;
		_values = values;
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unknown key, like a normal dictionary indexer.
	/// </summary>
	public TValue this[TKey key] => _values[_positionMap[key]];

	public IEnumerable<TKey> Keys => _positionMap.Keys;

	public IEnumerable<TValue> Values => _values;

	/// <summary>
	/// Counts values, not keys, so it only equals the key count when every value has exactly one
	/// key.
	/// </summary>
	public int Count => _values.Count;

	public bool ContainsKey(TKey key) => _positionMap.ContainsKey(key);

	public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
	{
		// Order follows the position map's enumeration, not the array order.
		return _positionMap.Select(p => new KeyValuePair<TKey, TValue>(p.Key, _values[p.Value])).GetEnumerator();
	}

	public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value)
	{
		if (_positionMap.TryGetValue(key, out var index))
		{
			value = _values[index];
			return true;
		}

		value = default;
		return false;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return _positionMap.Select(p => new KeyValuePair<TKey, TValue>(p.Key, _values[p.Value])).GetEnumerator();
	}
}
