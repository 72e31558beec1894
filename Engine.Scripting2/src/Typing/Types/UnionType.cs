/*
 * Represents a union of case types with an optional join of those cases. Enumeration combines the
 * values of every case, and Satisfies requires every case to satisfy the target. A nullable-free
 * form is computed lazily and cached.
 */
using System.Collections.Immutable;
using System.Collections;

namespace Engine.Scripting2.Typing.Types;

internal class UnionType : Tau
{
    /// <summary>
    /// The join is derived here with Join; the second constructor instead accepts a join the caller
    /// already has.
    /// </summary>
    public UnionType( IReadOnlyCollection<Tau> cases) : this(Join(cases, false), cases)
    {
    }

    public UnionType(Maybe<Tau> caseJoin, IReadOnlyCollection<Tau> cases)
    {
        Cases = cases;
        CaseJoin = caseJoin;
    }

    internal UnionType( IReadOnlyCollection<Tau> cases, ImmutableHashSet<string> singletonCaseNames) : this(Join(cases, false), cases)
    {
        _singletonCaseNames = singletonCaseNames;
    }

    internal ImmutableHashSet<string>? SingletonCaseNames => _singletonCaseNames;

    public IReadOnlyCollection<Tau> Cases { get; }

    internal override bool CanBeEnumerated() => Cases.Any(c => c.CanBeEnumerated());

    public override IEnumerable<string> EnumerateValues() => Cases.SelectMany(c => c.EnumerateValues());

    internal override bool IsSingleton => false;

    public Maybe<Tau> CaseJoin { get; }

    public Maybe<Tau> UnwrappedNullable
    {
        get
        {
            // Nullable Maybe separates "not yet computed" (null) from a computed None, so a None
            // result is also cached.
            if (!_unwrappedNullable.HasValue)
            {
                _unwrappedNullable = UnwrapNullable();
            }
            return _unwrappedNullable.Value;
        }
    }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context)
       => visitor.VisitUnion(context, Cases, CaseJoin);

    private Maybe<Tau>? _unwrappedNullable;

    private readonly ImmutableHashSet<string>? _singletonCaseNames;

    public override Tau EnsureMaterialized()
    {
        Tau[]? materialized = null;
        int index = 0;
        foreach (Tau @case in Cases)
        {
            Tau updated = @case.EnsureMaterialized();
            if (updated != @case)
            {
                // The cases are copied only when the first case changes. For cases [A, B, C] where
                // only B materializes to B', the copy becomes [A, B', C] and a new union with a
                // recomputed join is returned; if nothing changes, this instance is returned.
                materialized ??= [.. Cases];
                materialized[index] = updated;
            }
            index++;
        }
        return materialized is null
            ? this
            : new UnionType(materialized);
    }

    /// <summary>
    /// An empty Cases gives true, because All over no elements is true.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion)
        => Cases.All(c => c.Satisfies(other, compared, allowImplicitConversion));

    private Maybe<Tau> UnwrapNullable()
    {
        // This applies only when every case is nullable: for nullable A | nullable B it gives the
        // union of each case's TraverseNullable result. Otherwise it gives None.
        if (Cases.All(c => c.IsNullable()))
        {
            return new UnionType(Cases.Select(c => c.TraverseNullable()).ToList());
        }
        else
        {
            return Maybe.None;
        }
    }
}
