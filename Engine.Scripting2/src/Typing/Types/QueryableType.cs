/*
 * Pairs a translator type with a row type to describe a queryable source; comparison and
 * materialization work on the row type, while the translator is kept as given.
 */
using System.Collections.Immutable;

namespace Engine.Scripting2.Typing.Types;

internal class QueryableType: Tau
{
    public QueryableType(Tau translator, Tau rowType)
    {
        Translator = translator;
        RowType = rowType;
    }

    public Tau Translator { get; }
    public Tau RowType { get; }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitQueryable(context, this.Translator, this.RowType);

    public override Tau EnsureMaterialized() =>
        RowType.EnsureMaterialized() is { } mRow && !ReferenceEquals(mRow, RowType)
            ? new QueryableType(Translator, mRow)
            : this;

    internal override bool IsSingleton => false;

    /// <summary>
    /// Matches only an object that is itself a QueryableType whose row type this row type
    /// satisfies; Any, Unknown, nullable and union targets give false, and translators are not
    /// compared.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) =>
        other is QueryableType queryable && RowType.Satisfies(queryable.RowType, compared, allowImplicitConversion);
}
