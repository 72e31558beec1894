/*
 * Single shared type for an unknown value. It satisfies only unknown, any, or a union with a case
 * it satisfies; nullable targets are not unwrapped, and allowImplicitConversion is only passed
 * along.
 */
using System.Collections.Immutable;

namespace Engine.Scripting2.Typing.Types;

internal class UnknownType : Tau
{
    private UnknownType()
    {
    }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context)
    {
        return visitor.VisitUnknown(context);
    }

    internal override bool IsSingleton => false;

    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion)
    {
        if (other.IsUnknown() || other.IsAny())
        {
            return true;
        }
        if (other.IsUnion(out IReadOnlyCollection<Tau>? unionTypes))
        {
            return unionTypes.Any(c => Satisfies(c, compared, allowImplicitConversion));
        }
        return false;
    }

    public static Tau Instance { get; } = new UnknownType();
}
