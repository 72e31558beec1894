/*
 * Answers whether a query expression names an alias for its source. The except-where, where,
 * order-by, with, group-by and join-on handlers each return whether the source alias is present.
 * Every other expression kind is left to the base, which is built with false and a function that
 * returns false. One shared instance is exposed, and the constructor is private.
 */
using System.Collections.Generic;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Printing;

internal sealed class IsAliasedQueryInterpreter
    : DefaultExpressionInterpreter<bool, Unit>
{
    public static IsAliasedQueryInterpreter Instance { get; } = new();

    private IsAliasedQueryInterpreter() : base(
        false, (_, _) => false)
    {
    }

    public override bool ExceptWhere(
        Unit context,
        Located<ISynExpr> source,
        Located<ISynExpr> filter,
        Maybe<string> alias)
        => alias.IsSome;

    public override bool Where(
        Unit context,
        Located<ISynExpr> source,
        Located<ISynExpr> filter,
        Maybe<string> alias)
        => alias.IsSome;

    public override bool OrderBy(
        Unit context,
        Located<ISynExpr> source,
        Maybe<string> sourceAlias,
        IReadOnlyList<Located<SynOrderByField>> fields)
        => sourceAlias.IsSome;

    public override bool With(
        Unit context,
        Located<ISynExpr> source,
        Maybe<string> alias,
        IReadOnlyList<Located<WithClause>> clauses)
        => alias.IsSome;

    public override bool GroupBy(
        Unit context,
        Located<ISynExpr> source,
        Maybe<string> sourceAlias,
        IReadOnlyList<Located<SynFieldWithAlias>> fields)
        => sourceAlias.IsSome;

    /// <summary>
    /// Only the first source's alias is checked, so a join where only otherSource has an alias
    /// gives false.
    /// </summary>
    public override bool JoinOn(
        Unit context,
        Located<ISynExpr> source,
        Maybe<string> sourceAlias,
        Located<ISynExpr> otherSource,
        Maybe<string> otherAlias,
        IReadOnlyList<Located<SynJoinOnField>> fields,
        JoinOnType type)
        => sourceAlias.IsSome;
}
