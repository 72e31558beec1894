/*
 * Collects type errors, type hints and suggestions in three lists that keep insertion order and
 * any duplicates. The read-only properties expose those same lists, so entries added later appear
 * through them.
 */
#nullable disable
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Typing;

internal class DefaultDiagnostics : IDiagnostics
{
	private readonly List<Located<TypeError>> _errors = [];
	private readonly List<Located<TypeHint>> _hints = [];
	private readonly List<Located<Suggestion>> _suggestions = [];
	
	public void AddError(Located<TypeError> error) => _errors.Add(error);

	public void AddErrors(IEnumerable<Located<TypeError>> errors) => _errors.AddRange(errors);
	
	/// <summary>
	/// Wraps the name and type in a TypeHint and pairs it with the given location through Replace.
	/// </summary>
	public void AddHint(Location location, string name, Symbol type) =>
		_hints.Add(location.Replace(new TypeHint(name, type)));
	
	public void AddHints(IEnumerable<Located<TypeHint>> hint) => _hints.AddRange(hint);
	
	public void AddSuggestion(Located<Suggestion> suggestion) => _suggestions.Add(suggestion);

	public void AddSuggestions(IEnumerable<Located<Suggestion>> suggestions) => _suggestions.AddRange(suggestions);
	
	public IReadOnlyCollection<Located<TypeError>> Errors => _errors;

	public IReadOnlyCollection<Located<TypeHint>> Hints => _hints;

	public IReadOnlyCollection<Located<Suggestion>> Suggestions => _suggestions;
}
