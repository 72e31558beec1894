#nullable disable
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Engine.Scripting2;

// The environment is an abstraction that allows values to be bound to names. Ultimately, all variable references in
// scripts must be resolved to a value via the script's environment at the point of reference for execution to succeed,
// but environments can act as proxies for other environments, to be accessed lazily and potentially well after they're
// initially declared (see ReplaceableEnvironment).
/// <summary>
/// Describes a mapping of identifiers to values.
/// </summary>
/// <typeparam name="T">
/// Value type for all entries in the mapping.
/// </typeparam>
public interface IEnvironment<T>
{
	/// <summary>
	/// Retrieves a value from the environment.
	/// </summary>
	/// <param name="name">
	///   The name of the variable to retrieve.
	/// </param>
	/// <returns>
	/// The value of the variable in the environment, or
	/// <c>Nothing</c> if no such variable is defined in
	/// the environment.
	/// </returns>
	Maybe<T> Get(string name);
	
	IEnumerable<string> KnownNames();
}

public static class EnvironmentExtensions
{
	public static bool Contains<T>(this IEnvironment<T> environment, string name)
		=> environment.Get(name).IsSome;

	// Chains two environments together so that name resolution via the result of this method will first look in the
	// right environment, and then in the left environment if there was no match. Empty environments are not added to
	// the chain.
	public static IEnvironment<T> Extend<T>(this IEnvironment<T> left, IEnvironment<T> right)
	{
		// There's nothing to chain if the right side is empty
		if (right is EmptyEnvironment<T>) return left;

		// The left side doesn't need to chain to an empty environment, so handle that case by just returning the
		// right environment instead
		if (left is EmptyEnvironment<T>) return right;
		
		// Argument order matters: the chained environment is given the right side first so its
		// names shadow the left side's.
		return new ChainedEnvironment<T>(right, left);
	}

	// Returns an environment containing a immutable dictionary with exactly one key in it, and has this environment as
	// its parent. If this environment is already an ImmutableDictionaryEnvironment, then the existing key set will be
	// copied into a new dictionary containing the new key. This is a side-effect free operation.
	public static IEnvironment<T> Extend<T>(this IEnvironment<T> env, string name, T value)
	{
		// Reusing the parent keeps the chain flat; SetItem replaces an existing binding for the
		// same name rather than throwing, so a second Extend with one name overwrites it.
		if (env is ImmutableDictionaryEnvironment<T> t) return new ImmutableDictionaryEnvironment<T>(t.Dictionary.SetItem(name, value), t.Parent);
		// Add on the empty dictionary cannot collide, so this never throws for a duplicate key.
		return new ImmutableDictionaryEnvironment<T>(ImmutableDictionary<string, T>.Empty.Add(name, value), env);
	}

	// Returns an environment where all calls to the method Get() are memoized. Method calls are initially delegated to
	// the original environment, and the result stored in a dictionary so that subsequent calls for the same name don't
	// need to reach into the original environment tree. Useful for preventing the repeated evaluation of side-effectful
	// environments (like records lazily constructed from projections), and also marginally faster to access than if the
	// environment had to walk the chain of its parents every access.
	public static IEnvironment<T> Cache<T>(this IEnvironment<T> env)
	{
		return new CachingEnvironment<T>(env);
	}

	// Returns an environment where the predicate returns true, resulting in all names that would have been in this
	// environment prior to the method call to be unresolved if the predicate returns false. Filtered out names will
	// still be returned in all subsequent calls to KnownNames(). 
	public static IEnvironment<T> Where<T>(this IEnvironment<T> env, Func<T, bool> pred)
	{
		// Adapts the value-only predicate to the two-argument form; the name argument is ignored.
		return new FilteredEnvironment<T>(env, (x, _) => pred(x));
	}

	// Returns an environment where the predicate returns true, resulting in all names that would have been in this
	// environment prior to the method call to be unresolved if the predicate returns false. Filtered out names will
	// still be returned in all subsequent calls to KnownNames(). 
	public static IEnvironment<T> Where<T>(this IEnvironment<T> env, Func<T, string, bool> pred)
	{
		return new FilteredEnvironment<T>(env, pred);
	}

	public static IEnvironment<U> Select<T, U>(this IEnvironment<T> env, Func<T, U> selector)
	{
		// Adapts the value-only selector to the name-taking form used by MappedEnvironment; the
		// name is ignored.
		return new MappedEnvironment<T, U>(env, (_, x) => selector(x));
	}

	public static IEnvironment<U> Select<T, U>(this IEnvironment<T> env, Func<string, T, U> selector)
	{
		return new MappedEnvironment<T, U>(env, selector);
	}
}

// An environment backed by an immutable dictionary. Useful for guaranteeing the no-side-effect expectation of the
// extend extension method.  
internal class ImmutableDictionaryEnvironment<T> : IEnvironment<T>
{
	public ImmutableDictionaryEnvironment(ImmutableDictionary<string, T> dictionary, IEnvironment<T> parent)
	{
		Dictionary = dictionary;
		Parent = parent;
	}
	
	public ImmutableDictionary<string, T> Dictionary { get; }
	public IEnvironment<T> Parent { get; }
	
	public Maybe<T> Get(string name)
	{
		// Local keys shadow the parent, so a name present in both resolves here and never reaches
		// the parent.
		if (Dictionary.TryGetValue(name, out var result)) return result;
		return Parent.Get(name);
	}

	/// <summary>
	/// No Distinct here, so a name shadowed by this dictionary and also bound in the parent appears
	/// twice.
	/// </summary>
	public IEnumerable<string> KnownNames() => Dictionary.Keys.Concat(Parent.KnownNames());
}
