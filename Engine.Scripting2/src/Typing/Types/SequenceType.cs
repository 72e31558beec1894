/*
 * Describes a sequence by element type, an optional alias and a laziness flag; comparisons and
 * difference reports work on the element types.
 */
using System.Collections.Immutable;

namespace Engine.Scripting2.Typing.Types;

internal class SequenceType: Tau
{
    public SequenceType(Tau elementType, Maybe<string> alias, bool isLazy = false)
    {
        ElementType = elementType;
        Alias = alias;
        this.IsLazy = isLazy;
    }

    public Tau ElementType { get; }
    public Maybe<string> Alias { get; }
    public bool IsLazy { get; }

    /// <summary>
    /// A sequence or nullable-sequence expected type is compared element to element at the same
    /// path, with no label added; any other expected type gives one difference for the whole
    /// sequence.
    /// </summary>
    internal override IEnumerable<TypeDifference> FindDifferences(Maybe<MemberPath> path, Tau expected) =>
        expected.TraverseNullable().IsSequence(out var expectedInner) ? this.ElementType.FindDifferences(path, expectedInner) : new[]
        {
            new TypeDifference(path, expected, this)
        };
    internal override bool IsSingleton => false;

    /// <summary>
    /// Element types compare in the same direction: a sequence of the true literal satisfies a
    /// sequence of boolean. Wildcards, nullable inner types and union cases are also accepted.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) =>
        other.IsAny() || other.IsUnknown() ||
        (other.IsSequence(out var theirElement) && this.ElementType.Satisfies(theirElement, compared, allowImplicitConversion)) ||
        (other.IsNullable(out var theirInnerNullable) && this.Satisfies(theirInnerNullable, compared, allowImplicitConversion)) ||
        (other.IsUnion(out var theirCases) && theirCases.Any(c => this.Satisfies(c, compared, allowImplicitConversion)));

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitSequence(context, this.ElementType, this.IsLazy);

    /// <summary>
    /// A lazy sequence is always rebuilt, and the rebuilt one is not lazy because isLazy defaults
    /// to false; a non-lazy one is rebuilt only when its element type changes. The alias carries
    /// over.
    /// </summary>
    public override Tau EnsureMaterialized() =>
        this.ElementType.EnsureMaterialized() is { } mItem && (this.IsLazy || !ReferenceEquals(mItem, this.ElementType))
            ? new SequenceType(mItem, this.Alias)
            : this;
}
