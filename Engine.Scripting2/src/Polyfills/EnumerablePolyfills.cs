// Stand-in for the LINQ members of newer .NET that net48 lacks.
namespace System.Linq;

internal static class EnumerablePolyfills
{
    public static IEnumerable<(TFirst First, TSecond Second)> Zip<TFirst, TSecond>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second)
        => first.Zip(second, (a, b) => (a, b));
}
