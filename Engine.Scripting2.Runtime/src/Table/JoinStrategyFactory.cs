/*
 * Picks the algorithm for inner, left and outer table joins; each method ignores both sequences
 * and returns the one shared sort-merge strategy.
 */
namespace Engine.Scripting2.Runtime.Table;

internal static class JoinStrategyFactory
{
    public static IInnerJoinStategy Inner(AliasedSequence left, AliasedSequence right)
    {
        return SortMergeJoinStrategy.Instance;
    }

    public static ILeftJoinStrategy Left(AliasedSequence left, AliasedSequence right)
    {
        return SortMergeJoinStrategy.Instance;
    }

    /// <summary>
    /// The same instance serves all three join kinds, so its type implements each strategy
    /// interface.
    /// </summary>
    public static IOuterJoinStrategy Outer(AliasedSequence left, AliasedSequence right)
    {
        return SortMergeJoinStrategy.Instance;
    }
}
