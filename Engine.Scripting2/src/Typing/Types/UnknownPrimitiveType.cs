/*
 * Single shared type standing for a primitive of unknown kind. How readily it satisfies another
 * type depends on whether implicit conversion is allowed.
 */
using System.Collections.Immutable;

namespace Engine.Scripting2.Typing.Types;

internal class UnknownPrimitiveType : Tau
{
    public static UnknownPrimitiveType Instance { get; } = new UnknownPrimitiveType();

    private UnknownPrimitiveType()
    {
    }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context)
        => visitor.VisitUnknownPrimitive(context);

    internal override bool IsSingleton => false;

    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion)
    {
        // Without conversion only the unknown-primitive, unknown and any types match. With
        // conversion any listed primitive kind also matches, as does a nullable or union wrapping
        // a match, checked recursively.
        if (!allowImplicitConversion)
        {
            return other.IsUnknownPrimitive() || other.IsUnknown() || other.IsAny();
        }
        if (other.IsNumber() || other.IsUnknown() || other.IsBoolean() || other.IsDate() ||
           other.IsText() || other.IsTextLiteral() || other.IsBooleanLiteral() ||
           other.IsBinary() || other.IsUnknownPrimitive() || other.IsAny())
        {
            return true;
        }
        if (other.IsNullable(out Tau? value) && Satisfies(value, compared, allowImplicitConversion))
        {
            return true;
        }
        if (other.IsUnion(out IReadOnlyCollection<Tau>? unionTypes) && unionTypes.Any(c => Satisfies(c, compared, allowImplicitConversion)))
        {
            return true;
        }
        return false;
    }
}
