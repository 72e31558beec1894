/*
 * Collects errors, hints and suggestions, each tied to a location, and exposes the gathered
 * collections read-only.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Typing;

public interface IDiagnostics
{
    void AddError(Located<TypeError> error);
    void AddErrors(IEnumerable<Located<TypeError>> errors);
    /// <summary>
    /// Unlike the other adders, a hint arrives as separate location, name and symbol instead of a
    /// prebuilt located value.
    /// </summary>
    void AddHint(Location location, string name, Symbol type);
    void AddHints(IEnumerable<Located<TypeHint>> hint);
    void AddSuggestion(Located<Suggestion> suggestion);
    void AddSuggestions(IEnumerable<Located<Suggestion>> suggestions);

    IReadOnlyCollection<Located<TypeError>> Errors { get; }
    IReadOnlyCollection<Located<TypeHint>> Hints { get; }
    IReadOnlyCollection<Located<Suggestion>> Suggestions { get; }
}
