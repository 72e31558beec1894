/*
 * Joins two async sequences of the same element type on a key by sorting each side with the
 * supplied comparer and then walking both sorted streams in step. The inner, left and full outer
 * variants share one merge pattern: compare the current keys, advance the side with the smaller
 * key, and on equal keys gather the whole run of equal keys from each side and yield their cross
 * product. They differ only in what happens to an element with no match: it is dropped, paired
 * with Maybe.None on the right, or paired with Maybe.None on either side. CompareKeys is the one
 * place where keys are extracted and compared.
 */
using System.Runtime.CompilerServices;

namespace Engine.Scripting2.Runtime.Table;

/// <summary>
/// Sort-merge join extensions on IAsyncEnumerable.
/// </summary>
internal static class AsyncEnumerableJoinExtensions
{
    /// <summary>
    /// Inner join of two sequences, sorted and merged on the selected key.
    /// </summary>
    public static async IAsyncEnumerable<(T, T)> SortMergeInnerJoin<T, TKey>(
        this IAsyncEnumerable<T> left,
        IAsyncEnumerable<T> right,
        Func<T, TKey> keySelector,
        IComparer<TKey> comparer)
    {
        // Both sides are sorted with the same comparer the merge uses, so a smaller key means that
        // element can have no later partner. A sort must read its whole input before yielding
        // anything, so the merge starts only after each side has been fully read.
        var (orderedLeftEnumerable, orderedRightEnumerable) =
            (left.OrderBy(a => keySelector(a), comparer),
            right.OrderBy(a => keySelector(a), comparer));

        // await using disposes both enumerators when iteration completes or when the consumer
        // stops early.
        await using var leftEnumerator = orderedLeftEnumerable.GetAsyncEnumerator();
        await using var rightEnumerator = orderedRightEnumerable.GetAsyncEnumerator();

        var leftHasMore = await leftEnumerator.MoveNextAsync();
        var rightHasMore = await rightEnumerator.MoveNextAsync();

        // Buffers hold one run of equal keys per side and are reused across runs.
        var (leftMatches, rightMatches) = (new List<T>(), new List<T>());

        while (leftHasMore & rightHasMore)
        {
            // Example: for left keys 1,2,2,4 and right keys 2,2,3, left key 1 is smaller, so left
            // advances; at key 2 both runs are gathered and four pairs are yielded; left key 4 is
            // larger than 3, so right advances, right ends, and the loop stops with 4 unmatched.
            var comparison = CompareKeys(keySelector, comparer, leftEnumerator.Current, rightEnumerator.Current);

            if (comparison == 0)
            {
                leftMatches.Add(leftEnumerator.Current);
                rightMatches.Add(rightEnumerator.Current);

                // The left run is compared against the stored right element, not against
                // rightEnumerator.Current; the run ends at the first different key or at the end
                // of the sequence.
                leftHasMore = await leftEnumerator.MoveNextAsync();
                while (leftHasMore && CompareKeys(keySelector, comparer, leftEnumerator.Current, rightMatches[0]) == 0)
                {
                    leftMatches.Add(leftEnumerator.Current);
                    leftHasMore = await leftEnumerator.MoveNextAsync();
                }

                // The right run is compared against the first left match because the left
                // enumerator has already moved past the run.
                rightHasMore = await rightEnumerator.MoveNextAsync();
                while (rightHasMore && CompareKeys(keySelector, comparer, rightEnumerator.Current, leftMatches[0]) == 0)
                {
                    rightMatches.Add(rightEnumerator.Current);
                    rightHasMore = await rightEnumerator.MoveNextAsync();
                }

                // Every left match is paired with every right match, left-major; runs of 2 and 3
                // yield 6 pairs.
                foreach (var lhs in leftMatches)
                    foreach (var rhs in rightMatches)
                        yield return (lhs, rhs);

                // Clearing after the cross product means the next run starts with exactly one
                // element per list, which the [0] lookups above rely on.
                leftMatches.Clear();
                rightMatches.Clear();
            }
            else if (comparison < 0)
                leftHasMore = await leftEnumerator.MoveNextAsync();
            else
                rightHasMore = await rightEnumerator.MoveNextAsync();
        }
    }

    /// <summary>
    /// Left join of two sequences, sorted and merged on the selected key.
    /// </summary>
    public static async IAsyncEnumerable<(T, Maybe<T>)> SortMergeLeftJoin<T, TKey>(
        this IAsyncEnumerable<T> left,
        IAsyncEnumerable<T> right,
        Func<T, TKey> keySelector,
        IComparer<TKey> comparer)
    {
        var (orderedLeftEnumerable, orderedRightEnumerable) =
            (left.OrderBy(a => keySelector(a), comparer),
            right.OrderBy(a => keySelector(a), comparer));

        var (leftMatches, rightMatches) = (new List<T>(), new List<T>());

        await using var leftEnumerator = orderedLeftEnumerable.GetAsyncEnumerator();
        await using var rightEnumerator = orderedRightEnumerable.GetAsyncEnumerator();

        var leftHasMore = await leftEnumerator.MoveNextAsync();
        var rightHasMore = await rightEnumerator.MoveNextAsync();

        while (leftHasMore & rightHasMore)
        {
            var comparison = CompareKeys(keySelector, comparer, leftEnumerator.Current, rightEnumerator.Current);

            if (comparison == 0)
            {
                leftMatches.Add(leftEnumerator.Current);
                rightMatches.Add(rightEnumerator.Current);

                // Run gathering is the same as in the inner join.
                leftHasMore = await leftEnumerator.MoveNextAsync();
                while (leftHasMore && CompareKeys(keySelector, comparer, leftEnumerator.Current, rightMatches[0]) == 0)
                {
                    leftMatches.Add(leftEnumerator.Current);
                    leftHasMore = await leftEnumerator.MoveNextAsync();
                }

                rightHasMore = await rightEnumerator.MoveNextAsync();
                while (rightHasMore && CompareKeys(keySelector, comparer, rightEnumerator.Current, leftMatches[0]) == 0)
                {
                    rightMatches.Add(rightEnumerator.Current);
                    rightHasMore = await rightEnumerator.MoveNextAsync();
                }

                // Each left element in a matched run has at least one partner, so none of them
                // also gets a Maybe.None row.
                foreach (var lhs in leftMatches)
                    foreach (var rhs in rightMatches)
                        yield return (lhs, rhs);

                leftMatches.Clear();
                rightMatches.Clear();
            }
            else if (comparison > 0)
                rightHasMore = await rightEnumerator.MoveNextAsync();
            else
            {
                // Right is sorted, so a left key smaller than the current right key can never
                // match later; it is emitted now with no partner.
                yield return (leftEnumerator.Current, Maybe.None);
                leftHasMore = await leftEnumerator.MoveNextAsync();
            }
        }
        // Right is exhausted, so all remaining left elements are unmatched and are emitted in key
        // order.
        while (leftHasMore)
        {
            yield return (leftEnumerator.Current, Maybe.None);
            leftHasMore = await leftEnumerator.MoveNextAsync();
        }
    }

    /// <summary>
    /// keySelector is called again on both elements for every comparison, so it should be cheap and
    /// should return the same key for the same element each time.
    /// </summary>
    private static int CompareKeys<T, TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer, T lhs, T rhs)
        => comparer.Compare(keySelector(lhs), keySelector(rhs));

    /// <summary>
    /// Full outer join of two sequences, sorted and merged on the selected key.
    /// </summary>
    public static async IAsyncEnumerable<(Maybe<T>, Maybe<T>)> SortOuterJoin<T, TKey>(
        this IAsyncEnumerable<T> left,
        IAsyncEnumerable<T> right,
        Func<T, TKey> keySelector,
        IComparer<TKey> comparer)
    {
        var (orderedLeftEnumerable, orderedRightEnumerable) =
            (left.OrderBy(a => keySelector(a), comparer),
            right.OrderBy(a => keySelector(a), comparer));

        var (leftMatches, rightMatches) = (new List<T>(), new List<T>());

        await using var leftEnumerator = orderedLeftEnumerable.GetAsyncEnumerator();
        await using var rightEnumerator = orderedRightEnumerable.GetAsyncEnumerator();

        var leftHasMore = await leftEnumerator.MoveNextAsync();
        var rightHasMore = await rightEnumerator.MoveNextAsync();

        while (leftHasMore & rightHasMore)
        {
            var comparison = CompareKeys(keySelector, comparer, leftEnumerator.Current, rightEnumerator.Current);

            if (comparison == 0)
            {
                leftMatches.Add(leftEnumerator.Current);
                rightMatches.Add(rightEnumerator.Current);

                leftHasMore = await leftEnumerator.MoveNextAsync();
                while (leftHasMore && CompareKeys(keySelector, comparer, leftEnumerator.Current, rightMatches[0]) == 0)
                {
                    leftMatches.Add(leftEnumerator.Current);
                    leftHasMore = await leftEnumerator.MoveNextAsync();
                }

                rightHasMore = await rightEnumerator.MoveNextAsync();
                while (rightHasMore && CompareKeys(keySelector, comparer, rightEnumerator.Current, leftMatches[0]) == 0)
                {
                    rightMatches.Add(rightEnumerator.Current);
                    rightHasMore = await rightEnumerator.MoveNextAsync();
                }

                foreach (var lhs in leftMatches)
                    foreach (var rhs in rightMatches)
                        yield return (lhs, rhs);

                leftMatches.Clear();
                rightMatches.Clear();
            }
            else if (comparison < 0)
            {
                // A smaller left key cannot match any later right element, so the left element is
                // emitted alone.
                yield return (leftEnumerator.Current, Maybe.None);
                leftHasMore = await leftEnumerator.MoveNextAsync();
            }
            else
            {
                // Here the right key is smaller, so the right element is emitted with an empty
                // left side.
                yield return (Maybe.None, rightEnumerator.Current);
                rightHasMore = await rightEnumerator.MoveNextAsync();
            }
        }

        // The main loop ends only when at least one side is exhausted, so at most one of these two
        // tail loops does any work.
        while (leftHasMore)
        {
            yield return (leftEnumerator.Current, Maybe.None);
            leftHasMore = await leftEnumerator.MoveNextAsync();
        }

        while (rightHasMore)
        {
            yield return (Maybe.None, rightEnumerator.Current);
            rightHasMore = await rightEnumerator.MoveNextAsync();
        }
    }
}
