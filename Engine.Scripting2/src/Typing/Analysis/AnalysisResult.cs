/*
 * Get-only record of what one typechecking pass over a program produced: the collected errors,
 * hints and suggestions, the variable type evolutions, the computed return type beside every
 * located return type, and the type universe, symbol environment, module environment and return
 * mode at the end of the pass. The constructor stores each argument as given.
 */
using System.Collections.Generic;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Typing.Analysis;

public class AnalysisResult
{
    public AnalysisResult(IReadOnlyCollection<Located<TypeError>> errors, 
        IReadOnlyCollection<Located<TypeHint>> hints, 
        IReadOnlyCollection<Located<Suggestion>> suggestions, 
        IReadOnlyCollection<TypingEvolution> evolutions, 
        Maybe<Tau> returnType, 
        IReadOnlyCollection<Located<Tau>> allReturnTypes,
        IEnvironment<TypeConstructor> universe, 
        IEnvironment<Symbol> environment,
        IEnvironment<IModule<Symbol>> modules,
        ReturnMode returnMode)
    {
        Errors = errors;
        Hints = hints;
        Suggestions = suggestions;
        Evolutions = evolutions;
        ReturnType = returnType;
        AllReturnTypes = allReturnTypes;
        Universe = universe;
        Environment = environment;
        Modules = modules;
        ReturnMode = returnMode;
    }

    public IReadOnlyCollection<Located<TypeError>> Errors { get; }
    public IReadOnlyCollection<Located<TypeHint>> Hints { get; }
    public IReadOnlyCollection<Located<Suggestion>> Suggestions { get; }
    public IReadOnlyCollection<TypingEvolution> Evolutions { get; }
    /// <summary>
    /// A single computed type, kept apart from AllReturnTypes, which pairs the type at each return
    /// site with its location.
    /// </summary>
    public Maybe<Tau> ReturnType { get; }
    public IReadOnlyCollection<Located<Tau>> AllReturnTypes { get; }
    public IEnvironment<TypeConstructor> Universe { get; }
    public IEnvironment<Symbol> Environment { get; }
    public IEnvironment<IModule<Symbol>> Modules { get; }
    public ReturnMode ReturnMode { get; }
}
