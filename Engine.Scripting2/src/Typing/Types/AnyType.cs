/*
 * Singleton "any" type. Without implicit conversion it satisfies only another any. With conversion
 * it satisfies every type except a function, nothing, a sequence of nothing or a nullable nothing.
 */
using System.Collections.Immutable;

namespace Engine.Scripting2.Typing.Types;

internal class AnyType : Tau
{
	public static AnyType Instance { get; } = new();

	private AnyType()
	{
	}

	public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context)
	{
		return visitor.VisitAny(context);
	}

	internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion)
	{
		if (!allowImplicitConversion)
			return other.IsAny();

		if (other.IsFunction(out _))
			return false;
		if (other.IsNothing())
			return false;
		if (other.IsSequence(out var seq) && seq.IsNothing())
			return false;
		if (other.IsNullable(out var inner) && inner.IsNothing())
			return false;
		return !other.IsFunction(out _) && !other.IsNothing();
	}

	internal override bool IsSingleton => false;
}
