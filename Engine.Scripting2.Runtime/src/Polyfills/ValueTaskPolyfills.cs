// Stand-in for the static ValueTask.FromResult of .NET 5+, which net48's System.Threading.Tasks.Extensions lacks.
namespace System.Threading.Tasks;

internal static class ValueTaskPolyfills
{
    extension(ValueTask)
    {
        public static ValueTask<T> FromResult<T>(T result) => new(result);
    }
}
