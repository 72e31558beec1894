/*
 * Defines how runtime values are ordered and compared for equality. ValueComparer orders two
 * values by kind: C# null and the null value come first, then numbers, dates, booleans and text
 * are compared natively. The equality comparer and the list comparers are built on ValueComparer.
 * The sequence comparer orders lists or enumerables lexicographically. EqualsAwait compares
 * structurally and asynchronously, recursing into records and sequences, and falls back to Compare
 * for other kinds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Engine.Scripting2.Runtime.Util;

namespace Engine.Scripting2.Runtime;

public class ValueEqualityComparer : IEqualityComparer<Value>
{
    private ValueEqualityComparer() { }

    public static ValueEqualityComparer Instance { get; } = new ValueEqualityComparer();

    /// <summary>
    /// Two values are equal when Compare returns 0. Hashes come from ValueHash, which has to agree
    /// with that equality for hashed collections to work.
    /// </summary>
    public bool Equals(Value? x, Value? y)
    {
        return ValueComparer.Instance.Compare(x, y) == 0;
    }

    public int GetHashCode(Value obj)
    {
        return ValueHash.GetHash(obj);
    }
}

public class ValueComparer : IComparer<Value>
{
    private ValueComparer() { }

    public static ValueComparer Instance { get; } = new ValueComparer();

    /// <summary>
    /// Checks run in order, and the first kind that fits decides the result. A C# null sorts before
    /// a non-null reference, and the null value sorts before every other value. Each kind check
    /// needs x to be that kind through Is* while y is tested through As*. Binary values only report
    /// equal (0) or -1. Any pair that matches none of the kinds gives -1.
    /// </summary>
    public int Compare(Value? x, Value? y)
    {
        if (x == null) return y == null ? 0 : -1;
        if (y == null) return 1;

        if (x.IsNull() && y.IsNull()) return 0;
        if (x.IsNull()) return -1;
        if (y.IsNull()) return 1;

        if (object.Equals(x, y))
        {
            return 0;
        }

        if (x.IsNumber(out var xNumber) && y.AsNumber(out var yNumber))
        {
            return xNumber.CompareTo(yNumber);
        }

        if (x.IsDateTime(out var xValue) && y.AsDateTime(out var yValue))
        {
            return xValue.CompareTo(yValue);
        }

        if (x.IsBoolean(out var xBool) && y.AsBoolean(out var yBool))
        {
            // bool.CompareTo puts false before true.
            return xBool.CompareTo(yBool);
        }

        if (x.IsText(out var xText) && y.AsText(out var yText))
        {
            return xText.CompareTo(yText);
        }

        if (x.IsBinary(out var xBinary) && y.IsBinary(out var yBinary))
        {
            return !xBinary.Equals(yBinary) ? -1 : 0;
        }

        return -1;
    }

    /// <summary>
    /// Follows the same kind-by-kind steps as Compare, but answers only equal or not. A pair that
    /// fits no kind is unequal.
    /// </summary>
    public bool ValueEquals(Value x, Value y)
    {
        if (x.IsNull() && y.IsNull()) return true;

        if (object.Equals(x, y))
        {
            return true;
        }

        if (x.IsNumber(out var xNumber) && y.AsNumber(out var yNumber))
        {
            return xNumber == yNumber;
        }

        if (x.IsDateTime(out var xTime) && y.AsDateTime(out var yTime))
        {
            return xTime == yTime;
        }

        if (x.IsBoolean(out var xBool) && y.AsBoolean(out var yBool))
        {
            return xBool == yBool;
        }

        if (x.IsText(out var xText) && y.AsText(out var yText))
        {
            return xText == yText;
        }

        if (x.IsBinary(out var xBinary) && y.IsBinary(out var yBinary))
        {
            return xBinary == yBinary;
        }

        return false;
    }

    /// <summary>
    /// Unlike Compare, this looks inside records and sequences, awaiting each element so lazy
    /// sequences are read only as far as needed.
    /// </summary>
    public static async ValueTask<bool> EqualsAwait(Value left, Value right)
    {
        if (object.Equals(left, right))
        {
            return true;
        }

        if (left.IsNumber(out var leftNumber) && right.AsNumber(out var rightNumber))
        {
            return leftNumber == rightNumber;
        }

        if (left.IsText(out var leftText) && right.AsText(out var rightText))
        {
            return leftText == rightText;
        }

        if (left.IsRecord(out var leftRecord) && right.IsRecord(out var rightRecords))
        {
            // Records with different member counts can never match, so the per-key walk is
            // skipped.
            if(leftRecord.Count != rightRecords.Count)
            {
                return false;
            }

            return await leftRecord.ToAsyncEnumerable()
                .AllAsync(async (pair, _) => rightRecords.TryGetValue(pair.Key, out var rightValue) && await EqualsAwait(pair.Value, rightValue));
        }

        if (left.IsSequence(out var leftSequence) && right.IsSequence(out var rightSequence))
        {
            await using var leftEnumerator = leftSequence.GetAsyncEnumerator();
            await using var rightEnumerator = rightSequence.GetAsyncEnumerator();

            // Both sequences are stepped together, and the first unequal pair ends the loop. For
            // example, [1,2] against [1,2,3] matches twice, then the right side still has an
            // element, so the result is false.
            while (await leftEnumerator.MoveNextAsync())
            {
                if(!await rightEnumerator.MoveNextAsync())
                {
                    return false;
                }

                if(!await EqualsAwait(leftEnumerator.Current, rightEnumerator.Current))
                {
                    return false;
                }
            }

            return !await rightEnumerator.MoveNextAsync();
        }

        // Kinds not handled above, such as dates, booleans, binary and null, use the ordering
        // comparer.
        return Instance.Compare(left, right) == 0;
    }
}

internal class ValueSequenceComparer : IComparer<IEnumerable<Value>>
{
    private ValueSequenceComparer() { }

    public static ValueSequenceComparer Instance { get; } = new();

    public int Compare(IEnumerable<Value>? x, IEnumerable<Value>? y)
    {
        if (x == null) return y == null ? 0 : -1;
        if (y == null) return 1;

        // Two indexable lists are compared by index. Any other pair is walked with enumerators.
        if (x is IReadOnlyList<Value> leftList && y is IReadOnlyList<Value> rightList)
        {
            return CompareList(leftList, rightList);
        }

        return CompareEnumerable(x, y);
    }

    private static int CompareList(
        IReadOnlyList<Value> x,
        IReadOnlyList<Value> y)
    {
        // Elements are compared up to the shorter length, and the first difference decides. For
        // example, [1,3] against [1,2,9] gives 1 at index 1.
        for (var index = 0; index < Math.Min(x.Count, y.Count); index++)
        {
            int component = ValueComparer.Instance.Compare(x[index], y[index]);
            if (component != 0)
            {
                return component;
            }
        }

        if (x.Count == y.Count)
        {
            return 0;
        }

        // When one list is a prefix of the other, the longer list sorts after. For example, [1,2]
        // against [1,2,3] gives -1.
        if (x.Count >= y.Count) return 1;

        return -1;
    }

    private static int CompareEnumerable(
        IEnumerable<Value> x,
        IEnumerable<Value> y)
    {
        using var xEnumerator = x.GetEnumerator();
        using var yEnumerator = y.GetEnumerator();

        bool hasNextX, hasNextY;
        int component;

        // Both enumerators advance together. Running out first makes a sequence sort first, and
        // running out together means equal.
        do
        {
            hasNextX = xEnumerator.MoveNext();
            hasNextY = yEnumerator.MoveNext();

            if (!hasNextX && !hasNextY)
            {
                return 0;
            }

            if (!hasNextX)
            {
                return -1;
            }

            if (!hasNextY)
            {
                return 1;
            }

            component = ValueComparer.Instance.Compare(xEnumerator.Current, yEnumerator.Current);
        } while (component == 0);

        return component;
    }
}

internal class ValueListComparer : IEqualityComparer<IReadOnlyList<Value>>
{
    private ValueListComparer() { }

    public static ValueListComparer Instance { get; } = new();

    /// <summary>
    /// Lists are equal when the lexicographic comparison gives 0. The hash combines the element
    /// hashes in order, so lists that are equal element by element hash alike.
    /// </summary>
    public bool Equals(IReadOnlyList<Value>? x, IReadOnlyList<Value>? y)
    {
        return ValueSequenceComparer.Instance.Compare(x, y) == 0;
    }

    public int GetHashCode(IReadOnlyList<Value> valueList)
    {
        return ValueHash.CombineHashCodes(valueList.Select(ValueHash.GetHash));
    }
}
