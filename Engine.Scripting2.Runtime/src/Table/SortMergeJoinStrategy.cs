/*
 * Performs inner, left and full outer joins by a sort-merge over join keys. Each condition becomes
 * a pair of member paths. Each row of both sequences is wrapped with one key per condition, taken
 * from whichever path of the pair resolves against that row. The wrapped sequences are merged with
 * ValueSequenceComparer. Results are unwrapped back to plain rows, with Maybe.None marking the
 * missing side of an unmatched row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Table;

internal class SortMergeJoinStrategy : IInnerJoinStategy, ILeftJoinStrategy, IOuterJoinStrategy
{
    public static SortMergeJoinStrategy Instance { get; } = new();
    
    private SortMergeJoinStrategy()
    {
    }

    public IAsyncEnumerable<(Value, Value)> InnerJoin(
        in Located<AliasedSequence> left,
        in Located<AliasedSequence> right,
        IReadOnlyList<Located<SynJoinOnField>> conditions)
    {
        // The condition list is materialised once, so both sides build keys from the same
        // conditions in the same order: key i on the left and key i on the right both come from
        // condition i.
        var memberPaths = ToMemberPaths(conditions.Select(c => c.Item)).ToList();
        var sortableLeft = SortableRecords(left.Item, memberPaths, left.Location);
        var sortableRight = SortableRecords(right.Item, memberPaths, right.Location);
        return sortableLeft.SortMergeInnerJoin(sortableRight, r => r.SortKeys, ValueSequenceComparer.Instance)
            .Select(t => (t.Item1.Row, t.Item2.Row));
    }
    
    public IAsyncEnumerable<(Value, Maybe<Value>)> LeftJoin(
        in Located<AliasedSequence> left,
        in Located<AliasedSequence> right,
        IReadOnlyList<Located<SynJoinOnField>> conditions)
    {
        var memberPaths = ToMemberPaths(conditions.Select(c => c.Item)).ToList();
        var sortableLeft = SortableRecords(left.Item, memberPaths, left.Location);
        var sortableRight = SortableRecords(right.Item, memberPaths, right.Location);
        // A left row with no right match is paired with Maybe.None.
        return sortableLeft.SortMergeLeftJoin(sortableRight, r => r.SortKeys, ValueSequenceComparer.Instance)
            .Select(t => (t.Item1.Row, t.Item2.TryGetValue(out var row) ? new Maybe<Value>(row.Row) : Maybe.None));
    }
    
    public IAsyncEnumerable<(Maybe<Value>, Maybe<Value>)> OuterJoin(
        in Located<AliasedSequence> left,
        in Located<AliasedSequence> right,
        IReadOnlyList<Located<SynJoinOnField>> conditions)
    {
        var memberPaths = ToMemberPaths(conditions.Select(c => c.Item)).ToList();
        var sortableLeft = SortableRecords(left.Item, memberPaths, left.Location);
        var sortableRight = SortableRecords(right.Item, memberPaths, right.Location);
        return sortableLeft.SortOuterJoin(sortableRight, r => r.SortKeys, ValueSequenceComparer.Instance)
            .Select(t => 
                (t.Item1.TryGetValue(out var left) ? new Maybe<Value>(left.Row) : Maybe.None, 
                    t.Item2.TryGetValue(out var right) ? new Maybe<Value>(right.Row) : Maybe.None));
    }

    /// <summary>
    /// A condition whose sides are not both plain member paths is skipped without error, so it
    /// takes no part in the join keys.
    /// </summary>
    private static IEnumerable<(MemberPath, MemberPath)> ToMemberPaths(IEnumerable<SynJoinOnField> joinConditions)
    {
        foreach (var field in joinConditions)
        {
            var left = field.Left.Item.ToMemberPath();
            var right = field.Right.Item.ToMemberPath();
            if (left.TryGetValue(out var leftPath) && right.TryGetValue(out var rightPath))
            yield return (leftPath, rightPath);
        }
    }
    
    
    private static IAsyncEnumerable<RowWithSortKeys> SortableRecords(
        AliasedSequence sequence,
        IReadOnlyList<(MemberPath left, MemberPath right)> conditions,
        Location queryLocation)
    {
        // Keys are computed inside the Select, so resolution errors surface as rows are enumerated
        // rather than when the join method is called.
        return sequence.Sequence.Rows().Select(row => new RowWithSortKeys(row, GetConditions(row, sequence.Alias, conditions, queryLocation)));
    }
    
    /// <summary>
    /// Both paths of a condition are tried against each row, because the pair does not say which
    /// sequence each path belongs to, and exactly one path must resolve. For alias o and condition
    /// (o.id, c.id), an o row yields o.id while c.id gives None. If neither or both resolve, a
    /// ScriptException is raised at the query location.
    /// </summary>
    private static IReadOnlyList<Value> GetConditions(
        Value row,
        in Maybe<string> alias,
        IReadOnlyList<(MemberPath left, MemberPath right)> conditions,
        Location queryLocation)
    {
        var sortKeys = new List<Value>(conditions.Count);
        foreach (var c in conditions)
        {
            var leftField = GetJoinFieldValue(row, alias, c.left);
            var rightField = GetJoinFieldValue(row, alias, c.right);

            if (leftField.IsNone && rightField.IsNone)
            {
                throw new ScriptException(
                    queryLocation.Replace($"The expressions {c.left} and {c.right} are both unresolvable in the context of one of the records in the sequence."));
            }
            
            if (leftField.IsSome && rightField.IsSome)
            {
                throw new ScriptException(
                    queryLocation.Replace($"The expressions {c.left} and {c.right} are both applicable to one of the records in the sequence."));
            }

            if (leftField.TryGetValue(out var leftValue))
            {
                sortKeys.Add(leftValue);
            }
            else if (rightField.TryGetValue(out var rightValue))
            {
                sortKeys.Add(rightValue);
            }
            else
            {
                sortKeys.Add(Value.Null);
            }
        }

        return sortKeys;
    }

    private static Maybe<Value> GetJoinFieldValue(Value record, in Maybe<string> alias, MemberPath path)
    {
        // With an alias, a path rooted in a different variable cannot belong to this row: path
        // c.id under alias o gives None.
        if (alias.TryGetValue(out var a) && path.RootVariable != a) return Maybe.None;
        
        // If the sequence has an alias, it becomes the implicit dereference, so we drop it from the path.
        IEnumerable<string> members = alias.IsSome ? path.Members : path.AllNames;

        var current = record;
        foreach (var label in members)
        {
            // A null along the path resolves to Some(Null) rather than None, so for o.customer.id
            // a row whose customer is null still resolves, with a null key; a missing member or a
            // non-record gives None.
            if (current.IsNull()) return Value.Null;
            if (!current.ToRecord().Bind(r => r.Member(label)).TryGetValue(out var newCurrent)) return Maybe.None;
            current = newCurrent;
        }

        return current;
    }
}
