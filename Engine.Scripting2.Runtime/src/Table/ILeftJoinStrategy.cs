/*
 * Left join contract: each pair always has a left value, while the right is a Maybe, so a pair can
 * come without a right value.
 */
using System.Collections.Generic;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Runtime.Table;

/// <summary>
/// Strategy for evaluating a left join.
/// </summary>
internal interface ILeftJoinStrategy
{
    IAsyncEnumerable<(Value left, Maybe<Value> right)> LeftJoin(
        in Located<AliasedSequence> left,
        in Located<AliasedSequence> right,
        IReadOnlyList<Located<SynJoinOnField>> conditions);
}
