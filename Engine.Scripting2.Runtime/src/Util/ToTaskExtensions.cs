/*
 * Wraps a value that is already at hand in a completed ValueTask; the Maybe overload receives its
 * argument as a read-only reference.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Engine.Scripting2.Runtime.Util;

internal static class ToTaskExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static ValueTask<T> ToValueTask<T>(this T value)
    {
        return new ValueTask<T>(value);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static ValueTask<Maybe<T>> ToValueTask<T>(this in Maybe<T> value)
    {
        return new ValueTask<Maybe<T>>(value);
    }
}
