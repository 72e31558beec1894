/*
 * Represents the number type as one shared Instance, visited through VisitNumber.
 */
namespace Engine.Scripting2.Typing.Types;

using System.Collections.Immutable;

internal class NumberType : Tau
{
    public static readonly NumberType Instance = new();

    private NumberType()
    {
    }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitNumber(context);

    internal override bool IsSingleton => false;

    /// <summary>
    /// Number is accepted where number, an unknown primitive, Text or a wildcard is expected, and
    /// recurses through a nullable's inner type and union cases; one matching union case suffices.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) =>
        other.IsNumber() || other.IsUnknownPrimitive() || other.IsText() || other.IsUnknown() || other.IsAny() ||
        (other.IsNullable(out var innerNullable) && this.Satisfies(innerNullable, compared, allowImplicitConversion)) ||
        (other.IsUnion(out var otherCases) && otherCases.Any(c => this.Satisfies(c, compared, allowImplicitConversion)));
}
