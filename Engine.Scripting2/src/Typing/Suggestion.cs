/*
 * Turns name-keyed environments of symbols, types, fields and modules into autocomplete item
 * environments, each wrapped in a Suggestion. Some results are extended with static keyword tables
 * that all calls share. Concat merges two suggestions into one environment. Statement suggestions
 * combine local values with an opener keyword set, and which set is used depends on whether the
 * cursor is inside a loop.
 */
using Engine.Scripting2.Typing.Tooling;

namespace Engine.Scripting2.Typing;

public class Suggestion(IEnvironment<AutoCompleteItem> environment)
{

	public static Suggestion FromModule(IModule<Symbol> module, Origin moduleOrigin)
	{
		// Each module symbol is re-stamped with moduleOrigin before mapping, so items report where
		// the module came from. The items are treated as non-member values, and the names of
		// submodules are merged in as module items.
		return FromTypingEnvironment(module.Environment.Select(t => t.WithOrigin(moduleOrigin)), true, AutoCompleteAction.Replace).Concat(FromModules(module.Modules));
	}

	public static Suggestion FromTypingEnvironment(
		Maybe<Tau> targetType,
		IEnvironment<Symbol> env,
		bool isMemberList,
		AutoCompleteAction action = AutoCompleteAction.Replace)
	{
		// Each symbol becomes a value item carrying its type, and the member-list flag and action
		// are passed through unchecked.
		IEnvironment<AutoCompleteItem> result = env.Select((n, t) => AutoCompleteItem.Value(n, t.Type, isMemberList, action));
		// Literal keywords such as true, false, null and select only make sense as a free-standing
		// term, so they are left out of member lists.
		if (!isMemberList)
		{
			result = result.Extend(TermKeywords);
		}

		// When the expected type is known and enumerable, its values are offered too. For example,
		// a non-member call with such a target yields symbols plus term keywords plus enumerated
		// values.
		if (targetType.TryGetValue(out var t) && t.CanBeEnumerated())
		{
			result = result.Extend(new EnumeratedValuesEnvironment(t));
		}

		return new (result);
	}

	public static Suggestion Keyword(string keyword)
	{
		return new(new SingletonEnvironment<AutoCompleteItem>(keyword, AutoCompleteItem.Keyword(keyword, AutoCompleteAction.Replace)));
	}


	public static Suggestion FromTypingEnvironment(
		IEnvironment<Symbol> env,
		bool isMemberList,
		AutoCompleteAction action = AutoCompleteAction.Replace)
	{
		// Unlike the first overload, this one validates the action. Any value other than Replace
		// or Insert throws ArgumentOutOfRangeException instead of reaching the items.
		IEnvironment<AutoCompleteItem> result = isMemberList switch
		{
			true => action switch
			{
				AutoCompleteAction.Replace => env.Select((n, t) => AutoCompleteItem.Value(n, t.Type, true, AutoCompleteAction.Replace)),
				AutoCompleteAction.Insert => env.Select((n, t) => AutoCompleteItem.Value(n, t.Type, true, AutoCompleteAction.Insert)),
				_ => throw new ArgumentOutOfRangeException(nameof(action), action, null)
			},
			false => action switch
			{
				AutoCompleteAction.Replace => env.Select((n, t) => AutoCompleteItem.Value(n, t.Type, false, AutoCompleteAction.Replace)),
				AutoCompleteAction.Insert => env.Select((n, t) => AutoCompleteItem.Value(n, t.Type, false, AutoCompleteAction.Insert)),
				_ => throw new ArgumentOutOfRangeException(nameof(action), action, null)
			}
		};
		if (!isMemberList)
		{
			result = result.Extend(TermKeywords);
		}

		return new(result);
	}

	public static Suggestion FromFieldEnvironment(
		IEnvironment<Tau> env)
	{
		return new(env.Select((n, t) => AutoCompleteItem.Field(n, t)));
	}

	public static Suggestion FromUniverse(
		IEnvironment<TypeConstructor> universe)
	{
		return new(universe.Select((n, _) => AutoCompleteItem.Type(n, AutoCompleteAction.Replace)));
	}

	public static Suggestion FromModules(IEnvironment<IModule<Symbol>> modules)
	{
		return new(modules.Select((n, _) => AutoCompleteItem.Module(n, AutoCompleteAction.Replace)));
	}

	public static Suggestion FromModules(IEnvironment<ITypeContainer> modules)
	{
		return new(modules.Select((n, _) => AutoCompleteItem.Module(n, AutoCompleteAction.Replace)));
	}

	public static Suggestion FromTypeContainer(ITypeContainer typeContainer)
	{
		// Types from a container are inserted, while types from the universe replace the typed
		// text.
		return new(typeContainer.Types.Select((n, _) => AutoCompleteItem.Type(n, AutoCompleteAction.Insert)));
	}

	public Suggestion Concat(Suggestion other)
	{
		// The receiver's environment is layered onto other's, so a.Concat(b) builds on b's
		// environment and extends it with a's.
		return new(other.Environment.Extend(Environment));
	}

	public static Suggestion StatementOpeners(
		bool inLoop,
		IEnvironment<Symbol> environment,
		Predicate<string> isLocal)
	{
		// Only names that isLocal accepts survive. The predicate receives the second argument of
		// the Where callback.
		var suggestion = FromTypingEnvironment(environment.Where((t, n) => isLocal(n)), false);
		if (inLoop)
		{
			// break and continue are valid only inside a loop, so the unfiltered opener set is
			// used here.
			return _statementOpenerKeywordsInLoop.Concat(suggestion);
		}

		return _statementOpenerKeywordsNotInLoop.Concat(suggestion);
	}

	private static readonly IEnvironment<AutoCompleteItem> StatementOpenerEnvironment = new DictionaryEnvironment<AutoCompleteItem>(
		new Dictionary<string, AutoCompleteItem>
		{
			{ "let", AutoCompleteItem.Keyword("let", AutoCompleteAction.Replace) },
			{ "private", AutoCompleteItem.Keyword("private", AutoCompleteAction.Replace) },
			{ "set", AutoCompleteItem.Keyword("set", AutoCompleteAction.Replace) },
			{ "return", AutoCompleteItem.Keyword("return", AutoCompleteAction.Replace) },
			{ "function", AutoCompleteItem.Keyword("function", AutoCompleteAction.Replace) },
			{ "error", AutoCompleteItem.Keyword("error", AutoCompleteAction.Replace) },
			{ "type", AutoCompleteItem.Keyword("type", AutoCompleteAction.Replace) },
			{ "if", AutoCompleteItem.Keyword("if", AutoCompleteAction.Replace) },
			{ "yield", AutoCompleteItem.Keyword("yield", AutoCompleteAction.Replace) },
			{ "for", AutoCompleteItem.Keyword("for", AutoCompleteAction.Replace) },
			{ "do", AutoCompleteItem.Keyword("do", AutoCompleteAction.Replace) },
			{ "while", AutoCompleteItem.Keyword("while", AutoCompleteAction.Replace) },
			{ "break", AutoCompleteItem.Keyword("break", AutoCompleteAction.Replace) },
			{ "continue", AutoCompleteItem.Keyword("continue", AutoCompleteAction.Replace) },
			{ "assert", AutoCompleteItem.Keyword("assert", AutoCompleteAction.Replace) },
		},
		true);

	private static readonly IEnvironment<AutoCompleteItem> TermKeywords = new DictionaryEnvironment<AutoCompleteItem>(
		new Dictionary<string, AutoCompleteItem>
		{
			{ "true", AutoCompleteItem.Keyword("true", AutoCompleteAction.Replace) },
			{ "false", AutoCompleteItem.Keyword("false", AutoCompleteAction.Replace) },
			{ "null", AutoCompleteItem.Keyword("null", AutoCompleteAction.Replace) },
			{ "select", AutoCompleteItem.Keyword("select", AutoCompleteAction.Replace) },
		},
		true);

	private static readonly Suggestion _statementOpenerKeywordsInLoop = new(StatementOpenerEnvironment);

	/// <summary>
	/// Built once from the shared opener table by removing break and continue. Every other opener
	/// stays in this set.
	/// </summary>
	private static readonly Suggestion _statementOpenerKeywordsNotInLoop = new(StatementOpenerEnvironment
		.Where((_, name) => name != "continue" && name != "break"));

	public IEnvironment<AutoCompleteItem> Environment { get; } = environment;
}
