/*
 * Represents the date/time type as one shared Instance, dispatched to visitors through VisitDate.
 */
namespace Engine.Scripting2.Typing.Types;

using System.Collections.Immutable;

internal class DateTimeType : Tau
{
    public static DateTimeType Instance { get; } = new();

    private DateTimeType() { }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitDate(context);

    internal override bool IsSingleton => false;

    /// <summary>
    /// Accepted where a date, Text or a wildcard is expected; a nullable target is checked against
    /// its inner type and a union target against each case until one matches.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) =>
        other.IsDate() || other.IsText() || other.IsAny() || other.IsUnknown() || other.IsUnknownPrimitive() ||
        (other.IsNullable(out var innerNullable) && this.Satisfies(innerNullable, compared, allowImplicitConversion)) ||
        (other.IsUnion(out var otherCases) && otherCases.Any(c => this.Satisfies(c, compared, allowImplicitConversion)));
}
