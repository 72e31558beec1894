/*
 * Orders query rows by already-computed sort values. The multi-column comparer walks two key
 * arrays position by position. The single-column comparer handles one key. Both use the static
 * Compare for each value and then apply the requested direction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Engine.Scripting2.Runtime.Table;

internal readonly struct QueryRow(
    IEnvironment<Value> environment,
    IEnumerable<string> knownLabels)
{
    public readonly IEnvironment<Value> Environment = environment;
    public readonly IEnumerable<string> KnownLabels = knownLabels;
}

internal class QueryRowOrderByComparer : IComparer<Value[]>
{
    private readonly (Func<QueryRow, ValueTask<Value>> accessor, bool ascending)[] _fieldAccessors;
    
    public QueryRowOrderByComparer((Func<QueryRow, ValueTask<Value>> accessor, bool ascending)[] fieldAccessors)
    {
        _fieldAccessors = fieldAccessors;
    }

    /// <summary>
    /// Null arrays sort before non-null ones whatever the direction, because this check runs before
    /// any negation.
    /// </summary>
    public int Compare(Value[]? x, Value[]? y)
    {
        if (x == null)
        {
            if (y != null)
                return -1;

            return 0;
        }

        if (y == null)
        {
            return 1;
        }

        for (var i = 0; i < x.Length; i++)
        {
            var cmp = Compare(x[i], y[i]);
            if (cmp != 0)
            {
                // The first position that differs decides, and the ascending flag comes from the
                // accessor at the same index; when descending, a result of 1 becomes -1, so larger
                // values come first.
                return _fieldAccessors[i].ascending ? cmp : -cmp;
            }
        }

        return 0;
    }

    public static int Compare(Value x, Value y)
    {
        if (ReferenceEquals(x, y))
            return 0;
        
        // Value.Null ranks lowest before direction is applied: in a descending column, null
        // against 5 gives -1, which is negated to 1 and places null after 5.
        if (ReferenceEquals(x, Value.Null))
            return -1;

        if (ReferenceEquals(y, Value.Null))
            return 1;

        // Values of the same kind compare natively, and text compares ordinally, so "B" sorts
        // before "a"; mixed or other kinds fall back to ValueComparer.
        return x switch
        {
            Values.NullValue when y is Values.NullValue => 0,
            Values.NumericValue a when y is Values.NumericValue b => a.Value.CompareTo(b.Value),
            Values.TextValue a when y is Values.TextValue b => string.CompareOrdinal(a.Value, b.Value),
            Values.BooleanValue a when y is Values.BooleanValue b => a.Value.CompareTo(b.Value),
            Values.DateTimeValue a when y is Values.DateTimeValue b => a.Value.CompareTo(b.Value),
            _ => ValueComparer.Instance.Compare(x, y)
        };
    }
}

internal class QueryRowSingleColumnOrderByComparer :
    IComparer<Value>
{
    private readonly bool _ascending;

    public QueryRowSingleColumnOrderByComparer(bool ascending)
    {
        _ascending = ascending;
    }

    public int Compare(Value? x, Value? y)
    {
        if (x == null)
        {
            if (y != null)
                return -1;

            return 0;
        }

        if (y == null)
        {
            return 1;
        }

        var cmp = QueryRowOrderByComparer.Compare(x, y);
        if (cmp != 0)
        {
            return _ascending ? cmp : -cmp;
        }

        return 0;
    }
}
