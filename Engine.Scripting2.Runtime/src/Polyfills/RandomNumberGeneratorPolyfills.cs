// Stand-in for the static RandomNumberGenerator.Fill of .NET Core 2.1+, which net48 lacks: the
// framework's cryptographic generator fills the buffer.
namespace System.Security.Cryptography;

internal static class RandomNumberGeneratorPolyfills
{
    extension(RandomNumberGenerator)
    {
        public static void Fill(byte[] data)
        {
            using var generator = RandomNumberGenerator.Create();
            generator.GetBytes(data);
        }
    }
}
