/*
 * Represents the general boolean type through one shared Instance; its value set enumerates as
 * exactly two values, so it is not a singleton.
 */
namespace Engine.Scripting2.Typing.Types;

using System.Collections.Immutable;

internal sealed class BooleanType : Tau
{
    public static BooleanType Instance { get; } = new();

    private BooleanType() { }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitBoolean(context);

    internal override bool CanBeEnumerated()
    {
        return true;
    }

    public override IEnumerable<string> EnumerateValues()
    {
        yield return "true";
        yield return "false";
    }

    /// <summary>
    /// Boolean satisfies boolean, Text, Unknown, an unknown primitive or Any, and recurses into a
    /// nullable's inner type and into union cases, accepting when any case matches.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) =>
        other.IsUnion(out var otherCases) && otherCases.Any(c => this.Satisfies(c, compared, allowImplicitConversion)) ||
        other.IsBoolean() || other.IsUnknown() || other.IsText() || other.IsUnknownPrimitive() || other.IsAny() ||
        (other.IsNullable(out var innerNullable) && this.Satisfies(innerNullable, compared, allowImplicitConversion));

    internal override bool IsSingleton => false;
}
