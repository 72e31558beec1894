/*
 * Inner join contract: two located aliased sequences and a list of join-on conditions give an
 * asynchronous stream of left and right value pairs.
 */
using System.Collections.Generic;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Runtime.Table;

/// <summary>
/// Strategy for evaluating an inner join.
/// </summary>
internal interface IInnerJoinStategy
{
    IAsyncEnumerable<(Value left, Value right)> InnerJoin(
        in Located<AliasedSequence> left,
        in Located<AliasedSequence> right,
        IReadOnlyList<Located<SynJoinOnField>> conditions);
}
