/*
 * Syntax node holding every part of a selection: a source with an optional alias, an optional
 * second source with its alias, join fields and a join type, a distinct flag, wildcard locations,
 * selected fields, an optional filter, group and order fields, and expansions. The constructor
 * stores each part as given. Interpret forwards them in constructor order to the interpreter's
 * Selection case, so adding a part means changing the constructor, a property and that call
 * together.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;
using System.Collections.Generic;

internal sealed class SynSelection : SynExpr
{
    public SynSelection(
        Located<ISynExpr> source,
        Maybe<string> sourceAlias,
        Maybe<Located<ISynExpr>> other,
        Maybe<string> otherAlias,
        Maybe<IReadOnlyList<Located<SynJoinOnField>>> joinOnField,
        JoinOnType type,
        bool distinct,
        IReadOnlyList<Location> wildcards,
        IReadOnlyList<Located<SynFieldWithAlias>> selectionFields,
        Maybe<Located<ISynExpr>> filter,
        IReadOnlyList<Located<SynFieldWithAlias>> groupByFields,
        IReadOnlyList<Located<SynOrderByField>> orderByFields,
        IReadOnlyList<Located<ISynExpr>> expansions)
    {
        Source = source;
        SourceAlias = sourceAlias;
        Other = other;
        OtherAlias = otherAlias;
        // This is optional independently of Other, and the constructor does not check that the two
        // are present together.
        JoinOnField = joinOnField;
        Type = type;
        Distinct = distinct;
        Wildcards = wildcards;
        SelectionFields = selectionFields;
        Filter = filter;
        GroupByFields = groupByFields;
        OrderByFields = orderByFields;
        Expansions = expansions;
    }

    public Located<ISynExpr> Source { get; }

    public Maybe<string> SourceAlias { get; }

    public Maybe<Located<ISynExpr>> Other { get; }

    public Maybe<string> OtherAlias { get; }

    public Maybe<IReadOnlyList<Located<SynJoinOnField>>> JoinOnField { get; }

    /// <summary>
    /// Always holds a value, even when Other is empty, because it is not a Maybe.
    /// </summary>
    public JoinOnType Type { get; }

    public bool Distinct { get; }

    /// <summary>
    /// Only the locations of wildcards are kept, not expressions.
    /// </summary>
    public IReadOnlyList<Location> Wildcards { get; }

    public IReadOnlyList<Located<SynFieldWithAlias>> SelectionFields { get; }

    public Maybe<Located<ISynExpr>> Filter { get; }

    public IReadOnlyList<Located<SynFieldWithAlias>> GroupByFields { get; }

    public IReadOnlyList<Located<SynOrderByField>> OrderByFields { get; }

    public IReadOnlyList<Located<ISynExpr>> Expansions { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Selection(
            context,
            Source,
            SourceAlias,
            Other,
            OtherAlias,
            JoinOnField,
            Type,
            Distinct,
            Wildcards,
            SelectionFields,
            Filter,
            GroupByFields,
            OrderByFields,
            Expansions);
}
