/*
 * Represents the binary-data type as one shared Instance with a private constructor, so every
 * binary type is the same object and is dispatched to visitors through VisitBinary.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing.Types;

internal class BinaryType : Tau
{
    public static BinaryType Instance { get; } = new();

    private BinaryType() { }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitBinary(context);

    /// <summary>
    /// Binary is accepted only where binary, an unknown primitive, Unknown or Any is expected, or
    /// inside a nullable or any union case; Text is not among them.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) =>
        other.IsUnion(out var otherCases) && otherCases.Any(c => Satisfies(c, compared, allowImplicitConversion)) ||
        other.IsBinary() || other.IsUnknownPrimitive() || other.IsUnknown() || other.IsAny() ||
        (other.IsNullable(out var innerNullable) && Satisfies(innerNullable, compared, allowImplicitConversion));

    internal override bool IsSingleton => false;
}
