/*
 * Represents the type of nothing, dispatched as VisitVoid, and satisfies every other type
 * unconditionally, so it fits wherever any type is expected.
 */
namespace Engine.Scripting2.Typing.Types;

using System.Collections.Immutable;

internal class NothingType : Tau
{
    public static NothingType Instance { get; } = new();

    private NothingType() { }

    internal override bool IsSingleton => false;

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitVoid(context);

    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion)
    {
        return true;
    }
}
