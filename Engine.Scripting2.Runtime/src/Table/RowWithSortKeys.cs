/*
 * Pairs a join row with the key values used for sort-merge matching.
 */
using System.Collections.Generic;

namespace Engine.Scripting2.Runtime.Table;

internal class RowWithSortKeys(Value row, IReadOnlyList<Value> sortKeys)
{
    public Value Row { get; } = row;
    public IReadOnlyList<Value> SortKeys { get; } = sortKeys;
}
