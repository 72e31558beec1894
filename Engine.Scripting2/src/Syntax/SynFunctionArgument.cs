/*
 * Describes one declared lambda parameter: its located name, an optional type, an optional default
 * value and an optional variadic marker, whose location is kept.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax;

public class SynFunctionArgument(
    Located<string> name,
    Maybe<Located<TypeExpression>> type,
    Maybe<Located<ISynExpr>> defaultValue,
    Maybe<Location> variadicMarker)
{
    public Located<string> Name { get; } = name;
    public Maybe<Located<TypeExpression>> Type { get; } = type;
    public Maybe<Located<ISynExpr>> DefaultValue { get; } = defaultValue;
    public Maybe<Location> VariadicMarker { get; } = variadicMarker;
    /// <summary>
    /// Derived from whether a marker location exists, so there is no separate flag to keep
    /// consistent.
    /// </summary>
    public bool HasVariadicMarker => VariadicMarker.IsSome;
}
