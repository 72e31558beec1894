// Stand-in for HashCode.AddBytes of .NET 6+, which Microsoft.Bcl.HashCode (the net48 HashCode) lacks:
// every byte is added in order.
namespace System;

internal static class HashCodePolyfills
{
    public static void AddBytes(this ref HashCode hash, ReadOnlySpan<byte> bytes)
    {
        foreach (var b in bytes)
        {
            hash.Add(b);
        }
    }
}
