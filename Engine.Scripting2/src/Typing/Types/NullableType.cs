/*
 * Wraps an inner type with a Nullness state. The state decides how transparent the wrapper is:
 * only KnownNotNull lets Traverse and Satisfies look straight through to the inner type.
 */
namespace Engine.Scripting2.Typing.Types;

using System.Collections.Immutable;

internal class NullableType : Tau
{
    public NullableType(Tau inner, Nullness nullness)
    {
        this.Inner = inner;
        this.Nullness = nullness;
    }

    /// <summary>
    /// A wrapper whose nullness is anything but KnownNotNull is returned as itself; a KnownNotNull
    /// wrapper resolves to whatever its inner type traverses to.
    /// </summary>
    public override Maybe<Tau> Traverse()
    {
        if (this.Nullness != Nullness.KnownNotNull)
            return this;
        return this.Inner.Traverse();
    }

    public Tau Inner { get; }

    public Nullness Nullness { get; }

    internal override bool IsSingleton => false;

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitNullable(context, this.Inner, this.Nullness);

    /// <summary>
    /// Rebuilds only when the inner type materializes to a different object, keeping the same
    /// Nullness; otherwise returns this, so callers can detect no change by reference.
    /// </summary>
    public override Tau EnsureMaterialized() =>
        this.Inner.EnsureMaterialized() is { } mInner && !ReferenceEquals(mInner, this.Inner)
            ? new NullableType(mInner, this.Nullness)
            : this;

    internal override bool CanBeEnumerated()
    {
        return true;
    }

    /// <summary>
    /// Yields null before the inner values; a nullable boolean, for example, gives null, true,
    /// false.
    /// </summary>
    public override IEnumerable<string> EnumerateValues()
    {
        yield return "null"; // C#-style
        foreach (var val in this.Inner.EnumerateValues())
            yield return val;
        yield break;
    }

    /// <summary>
    /// Nullable Number with KnownNotNull satisfies plain Number through the inner check; with any
    /// other nullness it does not, and needs a nullable, wildcard or union target. Two nullables
    /// compare their inner types.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) =>
        other.IsAny() || other.IsUnknown() ||
        (other.IsUnknownPrimitive() &&
         this.Inner.Satisfies(Tau.UnknownPrimitive, true)) ||
        (other.IsNullable(out var innerOtherNullable) &&
         this.Inner.Satisfies(innerOtherNullable, compared, allowImplicitConversion)) ||
        (this.Nullness == Nullness.KnownNotNull &&
         this.Inner.Satisfies(other, compared, allowImplicitConversion)) ||
        (other.IsUnion(out var otherCases) &&
         otherCases.Any(c => this.Satisfies(c, compared, allowImplicitConversion)));
}
