#nullable disable
using System.Runtime.CompilerServices;

namespace Engine.Scripting2;

// An option type.
public readonly struct Maybe<T>
{
	private readonly T _value;
	private readonly bool _hasValue;
	
	/// <summary>
	/// default(Maybe&lt;T&gt;) has _hasValue false, so it is None.
	/// </summary>
	public static implicit operator Maybe<T>(NoneValue _) => default;

	public static Maybe<T> None => default;
	
	// Just save people some syntax when something is a maybe.
	public static implicit operator Maybe<T>(T t) => new Maybe<T>(t);
	
	public Maybe(T value)
	{
		_value = value;
		_hasValue = true;
	}
	
	// Chains a maybe without projecting the inner value.
	public Maybe<U> Then<U>(Func<T, Maybe<U>> func) => _hasValue ? func(_value) : default;
	
	// Chains a maybe without projecting the inner value.
	public Maybe<TResult> SelectMany<TResult>(Func<T, Maybe<TResult>> s) => Bind(s);
	
	// Chains a maybe with a projection to enable query syntax.
	public Maybe<TResult> SelectMany<U, TResult>(Func<T, Maybe<U>> k, Func<T, U, TResult> s)
	{
		// Binds k on the value, then wraps s(x, y) in Some; any None along the way short-circuits
		// to None.
		return SelectMany(x => k(x)
			.SelectMany(y => new Maybe<TResult>(s(x, y))));
	}
	
	public IEnumerable<T> ToEnumerable()
	{
		if (_hasValue) yield return _value;
	}
	
	public Maybe<T> Where(Func<T, bool> predicate) => _hasValue && predicate(_value) ? this : default;
	
	public Maybe<U> Select<U>(Func<T, U> selector) => _hasValue ? new Maybe<U>(selector(_value)) : default;

	public Maybe<U> Bind<U>(Func<T, Maybe<U>> selector) => _hasValue ? selector(_value) : default;

	public bool IsSome => _hasValue;

	public bool IsNone => !_hasValue;

	// The runtime (Engine.Scripting2.Runtime) matches on these: { Success: true, Value: var v }.
	public bool Success => _hasValue;

	public T Value => _value;

	public T Otherwise(T fallback) => _hasValue ? _value : fallback;

	public T Otherwise(Func<T> fallback) => _hasValue ? _value : fallback();

	public Maybe<T> OrElse(Func<Maybe<T>> fallback) => _hasValue ? this : fallback();

	public Maybe<T> OrElse(Maybe<T> fallback) => _hasValue ? this : fallback;

	public bool TryGetValue(out T value)
	{
		// When None, value is default(T), so callers must check the return value.
		value = _value;
		return _hasValue;
	}
	
	public override string ToString()
	{
		// A Some holding null prints as "None", so the text cannot tell Some(null) apart from
		// None.
		return _hasValue ? _value?.ToString() ?? "None" : "None";
	}

	public override bool Equals(object obj)
	{
		if (obj is Maybe<T> maybe)
		{
			if (maybe.IsNone && IsNone)
			{
				return true;
			}

			if (maybe.IsSome && IsSome)
			{
				// Compared with the default comparer, so a Some holding null is handled.
				return EqualityComparer<T>.Default.Equals(_value, maybe._value);
			}
		}

		return false;
	}

	public override int GetHashCode()
	{
		// A Some holding null, or whose value hashes to 0, shares a hash with None.
		return IsNone ? 0 : EqualityComparer<T>.Default.GetHashCode(_value);
	}
}
