/*
 * Small lazy sequence helpers that build enumerables by appending, wrapping or interleaving items.
 */
namespace Engine.Scripting2;

internal static class EnumerableExtensions {
    public static IEnumerable<T> And<T>(this IEnumerable<T> ts, T t) {
        foreach (var b in ts) yield return b;
        yield return t;
    }

    public static IEnumerable<T> Yield<T>(this T t) {
        yield return t;
    }

    /// <summary>
    /// Puts the delimiter only between items: a, b, c gives a ; b ; c, and empty input yields
    /// nothing.
    /// </summary>
    public static IEnumerable<T> Intercalate<T>(this IEnumerable<T> xs, T delimiter) {
        var fst = true;
        foreach (var x in xs) {
            if (!fst)
                yield return delimiter;
            yield return x;
            fst = false;
        }
    }
}
