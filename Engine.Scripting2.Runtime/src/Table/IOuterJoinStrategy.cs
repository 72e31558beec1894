/*
 * Outer join contract: both sides of each pair are Maybe values, so either side can be absent; the
 * sequences are passed as read-only references.
 */
using System.Collections.Generic;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Runtime.Table;

/// <summary>
/// Strategy for evaluating an outer join.
/// </summary>
internal interface IOuterJoinStrategy
{
    IAsyncEnumerable<(Maybe<Value> left, Maybe<Value> right)> OuterJoin(
        in Located<AliasedSequence> left,
        in Located<AliasedSequence> right,
        IReadOnlyList<Located<SynJoinOnField>> conditions);
}
