/*
 * A diagnostics sink that discards every error, hint and suggestion and always reports empty
 * collections; its one shared Instance can be passed wherever diagnostics are required but the
 * results are not wanted.
 */
using System;
using System.Collections.Generic;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Typing;

internal class NullDiagnostics : IDiagnostics
{
    private NullDiagnostics()
    {
    }

    public static NullDiagnostics Instance { get; } = new();
    public IReadOnlyCollection<Located<TypeError>> Errors => Array.Empty<Located<TypeError>>();
    public IReadOnlyCollection<Located<TypeHint>> Hints => Array.Empty<Located<TypeHint>>();
    public IReadOnlyCollection<Located<Suggestion>> Suggestions => Array.Empty<Located<Suggestion>>();
    public void AddError(Located<TypeError> error)
    {
    }

    public void AddErrors(IEnumerable<Located<TypeError>> errors)
    {
    }

    public void AddHint(Location location, string name, Symbol type)
    {
    }

    public void AddHints(IEnumerable<Located<TypeHint>> hint)
    {
    }

    public void AddSuggestion(Located<Suggestion> suggestion)
    {
    }

    public void AddSuggestions(IEnumerable<Located<Suggestion>> suggestions)
    {
    }
}
