/*
 * Maps function names, compared case-insensitively, to a signature and a factory. Each function's
 * value is built lazily on its first lookup and then cached, and optional documentation text is
 * kept per name. The extension wraps a library of Tau values as a module of Symbol values, reusing
 * the inner library's types and type containers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib;

public abstract class FunctionLibrary<T> : IEnvironment<T>
{
	/// <summary>
	/// Subclasses register entries through this property. Get passes the stored signature to the
	/// factory the first time that name is requested.
	/// </summary>
	protected Dictionary<string, (IFunctionSignature signature, Func<IFunctionSignature, T> create)> Functions => this._functions;

	private readonly Dictionary<string, (IFunctionSignature signature, Func<IFunctionSignature, T> create)> _functions = new(StringComparer.OrdinalIgnoreCase);
	private readonly Dictionary<string, string> _documentation = new(StringComparer.OrdinalIgnoreCase);
	private readonly ConcurrentDictionary<string, T> _cache = new(StringComparer.OrdinalIgnoreCase);

	public Maybe<T> Get(string name)
	{
		if (_cache.TryGetValue(name, out T? cached))
		{
			return cached;
		}

		if (_functions.TryGetValue(name, out (IFunctionSignature signature, Func<IFunctionSignature, T> create) entry))
		{
			// If two threads miss the cache together, GetOrAdd may run create twice. Only one
			// result is stored, and both callers receive it.
			return _cache.GetOrAdd(name, (_) => entry.create(entry.signature));
		}

		return Maybe.None;
	}

	protected void AddDocumentation(string name, string docu)
	{
		_documentation[name] = docu;
	}

	public Maybe<string> GetDocumentation(string name)
	{
		if (_documentation.TryGetValue(name, out string? result))
		{
			return result;
		}

		return Maybe.None;
	}

	public IEnumerable<string> KnownNames() => _functions.Keys;
}

public static class FunctionLibraryExtensions
{
	public static IModule<Symbol> Symbolize<T>(this T module)
		where T : FunctionLibrary<Tau>, IModule<Tau> =>
		new SymbolizedLibrary<T>(module);

	private class SymbolizedLibrary<T> : IModule<Symbol>, ITypeContainer
		where T : FunctionLibrary<Tau>, IModule<Tau>
	{
		private readonly T _inner;

		public SymbolizedLibrary(T inner)
		{
			_inner = inner;
		}

		/// <summary>
		/// Each name's Tau becomes a Symbol with builtin origin and that name's documentation, or
		/// an empty string when no documentation was added.
		/// </summary>
		public IEnvironment<Symbol> Environment =>
			_inner.Select((n, t) => t.ToSymbol(BuiltinOrigin.Instance, _inner.GetDocumentation(n).Otherwise("")));

		public IEnvironment<IModule<Symbol>> Modules => EmptyEnvironment<IModule<Symbol>>.Instance;

		public IEnvironment<TypeConstructor> Types => _inner.Types;

		public IEnvironment<ITypeContainer> TypeContainers => _inner.TypeContainers;
	}
}
