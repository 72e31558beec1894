/*
 * Holds a fixed set of local variables over a parent environment, each local starting as Null.
 * Reads of names outside the set fall through to the parent.
 */
using System.Collections.Frozen;

namespace Engine.Scripting2.Runtime.Hybrid;

internal sealed class HybridExecutionEnvironment : IMutableEnvironment<Value> {
	private readonly IEnvironment<Value> _parent;
	private readonly FrozenDictionary<string, ValueSlot> _values;

	public HybridExecutionEnvironment(IEnvironment<Value> parent, IReadOnlyCollection<string> names) {
		_parent = parent;
		_values = names.ToFrozenDictionary(name => name, _ => new ValueSlot());
	}

	public Maybe<Value> Get(string name) {
		if (!_values.TryGetValue(name, out var slot)) {
			return _parent.Get(name);
		}
		return new(slot.Value);
	}

	public IEnumerable<string> KnownNames() {
		return _values.Keys.Concat(_parent.KnownNames());
	}

	/// <summary>
	/// Only declared locals can be written; any other name throws KeyNotFoundException from the
	/// frozen dictionary.
	/// </summary>
	public void Write(string key, Value value) {
		_values[key].Value = value;
	}

	private sealed class ValueSlot {
		public Value Value = Value.Null;
	}
}
