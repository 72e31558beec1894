/*
 * Describes a structural record whose members, optionality and optional member upper bound live in
 * an IComplexContents. Satisfies checks member by member against another record's contents, after
 * unwrapping nullable and union targets. FindDifferences walks the same structure and reports each
 * mismatch with a MemberPath that grows by one label per nested member. EnsureMaterialized
 * rebuilds the contents only for members whose types change.
 */
namespace Engine.Scripting2.Typing.Types;
using System.Collections.Immutable;

internal class RecordType : Tau
{
    public static RecordType EmptyOpen { get; } = new RecordType(EmptyComplexContents.Instance);

    public RecordType(IComplexContents contents)
    {
        this.Contents = contents;
    }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) => 
        visitor.VisitRecord(context, this.Contents);

    /// <summary>
    /// Each member whose materialized type is a new object is swapped in through MapMemberType,
    /// giving new contents; if no member changed, cur stays the original reference and this is
    /// returned.
    /// </summary>
    public override Tau EnsureMaterialized()
    {
        var cur = Contents;
        foreach (var kv in Contents.Members)
        {
            if (kv.Value.EnsureMaterialized() is var m && !ReferenceEquals(m, kv.Value))
                cur = cur.MapMemberType(kv.Key, _ => m);
        }
        return ReferenceEquals(cur, Contents) ? this : new RecordType(cur);
    }


    public IComplexContents Contents { get; }

    /// <summary>
    /// True only when every member type is a singleton; a record with no members counts as one
    /// because All is true on an empty sequence.
    /// </summary>
    internal override bool IsSingleton => this.Contents.Members.All(m => m.Value.IsSingleton);

    #region Type comparison

    /// <summary>
    /// Extends an existing path by one label, or starts a root path with no parent when there is
    /// none yet.
    /// </summary>
    private static MemberPath AppendMember(Maybe<MemberPath> path, string label) =>
        path.Select(p => p.Append(label))
            .Otherwise(new MemberPath(label, null));

    /// <summary>
    /// Works in three passes: required expected members this record lacks (reported with no actual
    /// type), then differences inside members both records have, then this record's members that
    /// fail the expected upper bound. A non-record expected type gives one difference for the whole
    /// path.
    /// </summary>
    internal override IEnumerable<TypeDifference> FindDifferences(Maybe<MemberPath> path, Tau expected)
    {
        expected = expected.TraverseNullable();
        if (expected.IsRecord(out var expectedContents))
        {
            // Keeps expected members that are not optional and have no counterpart here; optional
            // expected members may be absent.
            var extraMembers = expectedContents.Members.Where(m => !expectedContents.IsOptional(m.Key)).Where(m => !this.Contents.Member(m.Key).IsSome);
            foreach (var expectedMember in extraMembers)
            {
                yield return new TypeDifference(AppendMember(path, expectedMember.Key), expectedMember.Value, Maybe.None);
            }

            foreach (var sharedExpectedMember in expectedContents.Members)
            {
                if (this.Contents.Member(sharedExpectedMember.Key).TryGetValue(out var myType))
                {
                    var childPath = AppendMember(path, sharedExpectedMember.Key);
                    foreach (var difference in myType.FindDifferences(childPath, sharedExpectedMember.Value))
                        yield return difference;
                }
            }

            if (expectedContents.MemberUpperBound.TryGetValue(out var expectedMemberUpperBound))
            {
                var sharedMembers = Contents.Members;
                foreach (var sharedMember in sharedMembers)
                {
                    // Each member here that does not satisfy the expected upper bound is explained
                    // by recursing with that bound as its expected type.
                    if (Contents.Member(sharedMember.Key).TryGetValue(out var theirTau))
                    {
                        if (!theirTau.Satisfies(expectedMemberUpperBound, true))
                        {
                            var childPath = AppendMember(path, sharedMember.Key);
                            foreach (var difference in theirTau.FindDifferences(childPath, expectedMemberUpperBound))
                                yield return difference;
                        }
                    }
                }

            }
        }
        else
        {
            yield return new TypeDifference(path, expected, this);
        }
    }

    /// <summary>
    /// Example: this {a: Number} against {a: Number, b?: Text} holds, since b is optional there.
    /// This {a?: Number} against {a: Number} fails, because a present member must be required here
    /// unless the other side marks it optional.
    /// </summary>
    private bool Satisfies(IComplexContents other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion)
    {
        foreach (var kv in other.Members)
        {
            if (this.Contents.Member(kv.Key).TryGetValue(out var myTypeForThisKey))
            {
                if (myTypeForThisKey.Satisfies(kv.Value, compared, allowImplicitConversion) &&
                    (this.Contents.IsRequired(kv.Key) || other.IsOptional(kv.Key)))
                    continue;

                return false;
            }
            else
            {
                if (other.IsOptional(kv.Key))
                    continue;

                return false;
            }
        }
        // When the other record bounds its members, this record's own bound, if any, must satisfy
        // that bound, and so must every member type it lists.
        if (other.MemberUpperBound.TryGetValue(out var theirUpperBound))
        {
            if (Contents.MemberUpperBound.TryGetValue(out var myUpperBound))
            {
                if (!myUpperBound.Satisfies(theirUpperBound, compared, allowImplicitConversion))
                    return false;
            }

            foreach (var kv in Contents.Members)
            {
                if (!kv.Value.Satisfies(theirUpperBound, compared, allowImplicitConversion))
                    return false;
            }
        }

        return true;
    }

    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion)
    {
        // Structural typing OR ordinary typing
        var isSatisfied = other.IsRecord(out var otherMembers) && this.Satisfies(otherMembers, compared, allowImplicitConversion) ||
            other.IsAny() || other.IsUnknown() ||
            (other.IsNullable(out var innerNullable) && this.Satisfies(innerNullable, compared, allowImplicitConversion)) ||
            (other.IsUnion(out var otherCases) && SatisfiesUnion(otherCases, compared, allowImplicitConversion));
        return isSatisfied;
    }

    private bool SatisfiesUnion(IEnumerable<Tau> cases, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) =>
        cases.Any(c => this.Satisfies(c, compared, allowImplicitConversion));

    #endregion
}
