/*
 * Pairs an original type with a refined type. Visitors, Traverse and IsSingleton see the original,
 * while Satisfies compares using the refined type, so a refinement changes what the value is
 * accepted as without changing how it is visited.
 */
using System.Collections.Immutable;

namespace Engine.Scripting2.Typing.Types;

internal class RefinedType : Tau
{
    public RefinedType(Tau original, Tau refinedTau)
    {
        Original = original;
        RefinedTau = refinedTau;
    }

    public Tau Original { get; }
    public Tau RefinedTau { get; }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) => Original.Accept(visitor, context);
    internal override bool IsSingleton => Original.IsSingleton;

    public override Maybe<Tau> Traverse()
    {
        return (Maybe<Tau>)this.Original;
    }

    /// <summary>
    /// Materializes both parts and rebuilds if either one changed; otherwise returns this.
    /// </summary>
    public override Tau EnsureMaterialized()
    {
        var mOrig = Original.EnsureMaterialized();
        var mRefined = RefinedTau.EnsureMaterialized();
        return !ReferenceEquals(mOrig, Original) || !ReferenceEquals(mRefined, RefinedTau)
            ? new RefinedType(mOrig, mRefined)
            : this;
    }

    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) => 
        this.RefinedTau.Satisfies(other, compared, allowImplicitConversion);
}
