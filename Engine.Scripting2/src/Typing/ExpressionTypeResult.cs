/*
 * Result of typing an expression. It holds the type, diagnostics read straight through from the
 * diagnostics object, and an optional implication. The implication narrows symbol types when the
 * expression is assumed true or false, as in a condition.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Typing;

public class ExpressionTypeResult {
    private readonly IDiagnostics _diagnostics;

    internal ExpressionTypeResult(Tau type,
        Maybe<ITypingImplication> implication,
        IDiagnostics diagnostics) {
        Type = type;
        Implication = implication;
        _diagnostics = diagnostics;
    }

    public Tau Type { get; }
    internal Maybe<ITypingImplication> Implication { get; }

    public IReadOnlyCollection<Located<TypeError>> Errors => _diagnostics.Errors;

    public IReadOnlyCollection<Located<TypeHint>> Hints => _diagnostics.Hints;

    public IReadOnlyCollection<Located<Suggestion>> Suggestions => _diagnostics.Suggestions;

    public IEnvironment<Symbol> AssumeTrue(IEnvironment<Symbol> env, out IEnumerable<string> affectedVariables) {
        // Affected variables are the distinct root variables of the implication's paths, and there
        // are none when there is no implication.
        affectedVariables = Implication.SelectOrEmpty(i => i.AffectedPaths
                .Select(p => p.RootVariable)
                .Distinct());
        // Without an implication, the environment is returned as given.
        return Implication
            .Select<IEnvironment<Symbol>>(i => i.ConsequentWhenTrue(env))
            .Otherwise(env);
    }

    public IEnvironment<Symbol> AssumeFalse(IEnvironment<Symbol> env, out IEnumerable<string> affectedVariables) {
        // Mirrors AssumeTrue but applies the false consequence.
        affectedVariables = Implication.SelectOrEmpty(i => i.AffectedPaths
            .Select(p => p.RootVariable)
            .Distinct());
        return Implication
            .Select<IEnvironment<Symbol>>(i => i.ConsequentWhenFalse(env))
            .Otherwise(env);
    }
}
