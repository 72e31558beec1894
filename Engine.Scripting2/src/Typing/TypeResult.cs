/*
 * Holds the result of typing an expression or type: a Tau plus an optional implication used to
 * narrow variables. The implication says how the environment changes when the expression is known
 * true or false. The struct is immutable, so the With and Add methods return copies and keep or
 * replace the implication as named. The Include overloads return the receiver unchanged. The
 * Combine overloads take the given combined type, with the list form keeping no implication and
 * the pair form keeping the left one's.
 */
using System.Diagnostics.CodeAnalysis;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing.Analysis;
using Engine.Scripting2.Typing.Tooling;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

public readonly struct TypeResult
{
    public static readonly TypeResult Any = new(Tau.Any, Maybe.None);
    public static readonly TypeResult Number = new(Tau.Number, Maybe.None);
    public static readonly TypeResult Null = new(Tau.Null, Maybe.None);
    /// <summary>
    /// Booleans refined to their literal value, unlike the unrefined Boolean below.
    /// </summary>
    public static readonly TypeResult False = FromType(Tau.Refined(Tau.Boolean, BooleanLiteralType.Get(false)));
    public static readonly TypeResult True = FromType(Tau.Refined(Tau.Boolean, BooleanLiteralType.Get(true)));
    public static readonly TypeResult Boolean = new(Tau.Boolean, Maybe.None);

    private TypeResult(Tau type, Maybe<ITypingImplication> implication)
    {
        Type = type;
        Implication = implication;
    }

    public Tau Type { get; }
    internal Maybe<ITypingImplication> Implication { get; }

    /// <summary>
    /// Completions and the hover hint are emitted only in DiagnosticMode.All. The result carries
    /// the symbol's type and no implication.
    /// </summary>
    internal static TypeResult FromNamedValue(Maybe<Tau> targetType, Symbol type, Located<string> name, IEnvironment<Symbol> environment, IDiagnostics diagnostics, DiagnosticMode diagnosticMode)
    {
        if (diagnosticMode == DiagnosticMode.All)
        {
            diagnostics.AddSuggestion(
                name.Replace(Suggestion.FromTypingEnvironment(targetType, environment, false, AutoCompleteAction.Replace)));
            diagnostics.AddHint(name.Location, name.Item, type);
        }

        return new TypeResult(type.Type, Maybe.None);
    }

    /// <summary>
    /// Always suggests both variables and module names, and reports no error itself. The caller
    /// gets Any.
    /// </summary>
    internal static TypeResult FromUnknownValue(Maybe<Tau> targetType, Located<string> name, IEnvironment<Symbol> environment, IEnvironment<IModule<Symbol>> modules, IDiagnostics diagnostics)
    {
        diagnostics.AddSuggestion(
            name.Replace(Suggestion.FromTypingEnvironment(targetType, environment, false, AutoCompleteAction.Replace)
                .Concat(Suggestion.FromModules(modules))));
        return new TypeResult(Tau.Any, Maybe.None);
    }

    internal static TypeResult FromType(Tau type)
    {
        return new TypeResult(type, Maybe.None);
    }

    internal TypeResult WithType(Tau newType)
    {
        return new TypeResult(newType, Implication);
    }

    internal TypeResult MapType(Func<Tau, Tau> func)
    {
        return new TypeResult(func(Type), Implication);
    }

    internal TypeResult WithImplication(ITypingImplication implication)
    {
        return new TypeResult(Type, implication.ToSome());
    }

    internal TypeResult AddConjunctImplication(ITypingImplication implication)
    {
        // A missing implication is treated as NoImplication before the new one is conjoined.
        return new TypeResult(Type, Implication.Otherwise(NoImplication.Instance).Conjunct(implication).ToSome());
    }

    internal TypeResult AddDisjunctImplication(ITypingImplication implication)
    {
        return new TypeResult(Type, Implication.Otherwise(NoImplication.Instance).Disjunct(implication).ToSome());
    }

    internal TypeResult WithNoImplications()
    {
        // Returns the same value when there is already no implication, avoiding a copy.
        return Implication.IsSome ? new TypeResult(Type, Maybe.None) : this;
    }

    public TypeResult Include(TypeResult other)
    {
        return this;
    }

    public TypeResult Include(AnalysisResult result)
    {
        return this;
    }

    public TypeResult Include(IEnumerable<TypeResult> others)
    {
        // Enumerates the sequence once, so any side effects in a lazy sequence run here.
        _ = others.Count();

        return this;
    }

    public static TypeResult Combine(IEnumerable<TypeResult> results, Tau combinedType)
    {
        // The input results' implications are not carried into the combined result.
        return TypeResult.FromType(combinedType);
    }

    public static TypeResult Combine(TypeResult left, TypeResult right, Tau combinedType)
    {
        return left.WithType(combinedType);
    }

    public static TypeResult Combine(Located<TypeResult> left, Located<TypeResult> right, Tau combinedType)
    {
        return Combine(left.Item, right.Item, combinedType);
    }

    /// <summary>
    /// Without an implication the environment is returned unchanged. Otherwise affectedVariables
    /// lists the distinct root variables of the affected paths.
    /// </summary>
    public IEnvironment<Symbol> AssumeTrue(IEnvironment<Symbol> env, out IEnumerable<string> affectedVariables)
    {
        affectedVariables = Implication.SelectOrEmpty(i => i.AffectedPaths.Select(p => p.RootVariable).Distinct());
        return Implication.Select(i => i.ConsequentWhenTrue(env)).Otherwise(env);
    }

    public IEnvironment<Symbol> AssumeFalse(IEnvironment<Symbol> env, out IEnumerable<string> affectedVariables)
    {
        affectedVariables = Implication.SelectOrEmpty(i => i.AffectedPaths.Select(p => p.RootVariable).Distinct());
        return Implication.Select(i => i.ConsequentWhenFalse(env)).Otherwise(env);
    }
}

internal static class TypeResultExtensions
{
    public static bool IsSequenceOfRecords(this TypeResult typeResult, [NotNullWhen(true)] out IComplexContents? contents)
    {
        // Assigned up front because the out parameter must be set even when IsSequence fails and
        // IsRecord is never reached.
        contents = null;
        return typeResult.Type.IsSequence(out var type) && type.IsRecord(out contents);
    }

    public static bool IsSequence(this TypeResult typeResult)
    {
        return typeResult.Type.IsSequence();
    }

    public static bool IsRecordOrNullableRecord(this TypeResult typeResult, [NotNullWhen(true)] out IComplexContents? contents)
    {
        // Because && binds tighter than ||, this tests record-or-union-of-records first, and only
        // then a nullable wrapping a record.
        return typeResult.Type.IsRecordOrUnionOfRecords(out contents) || typeResult.Type.IsNullable(out var t) && t.IsRecord(out contents);
    }

    public static bool IsRecord(this TypeResult typeResult, [NotNullWhen(true)] out IComplexContents? contents)
    {
        return typeResult.Type.IsRecord(out contents);
    }
}
