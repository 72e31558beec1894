/*
 * Represents the type of the null value as one shared instance; it has exactly one value, so it is
 * a singleton and enumerates only the text null.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing.Types;

internal class NullType : Tau
{
    public static NullType Instance { get; } = new();

    private NullType() { }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitNull(context);

    internal override bool IsSingleton => true;

    internal override bool CanBeEnumerated()
    {
        return true;
    }

    public override IEnumerable<string> EnumerateValues()
    {
        yield return "null"; // C#-style
        yield break;
    }

    /// <summary>
    /// Null fits any nullable target whatever its inner type, plus Null, an unknown primitive and
    /// the wildcards, but not a bare non-nullable type such as Text.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) =>
        other.IsUnknown() || other.IsAny() || other.IsNullable(out var _) || other.IsNull() || other.IsUnknownPrimitive() ||
        (other.IsUnion(out var otherCases) && otherCases.Any(c => this.Satisfies(c, compared, allowImplicitConversion)));
}
