// Stand-in for System.Security.Cryptography.AesGcm of .NET Core 3.0+, which net48 lacks:
// AES in Galois/Counter mode through BouncyCastle, with the tag kept apart from the ciphertext.
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace System.Security.Cryptography;

/// <summary>
/// Each call builds a fresh GcmBlockCipher from the stored key and tag size, so an instance holds
/// no cipher state between calls and Dispose has nothing to release.
/// </summary>
internal sealed class AesGcm : IDisposable
{
    private readonly byte[] _key;
    private readonly int _tagSizeInBytes;

    public AesGcm(byte[] key, int tagSizeInBytes)
    {
        _key = key;
        _tagSizeInBytes = tagSizeInBytes;
    }

    /// <summary>
    /// Tag lengths from 12 through 16 bytes, in steps of one byte.
    /// </summary>
    public static KeySizes TagByteSizes { get; } = new(12, 16, 1);

    public void Encrypt(byte[] nonce, byte[] plaintext, byte[] ciphertext, byte[] tag)
    {
        var cipher = Create(true, nonce);
        // In encrypt mode the output is the ciphertext followed by the tag: a 10-byte plaintext
        // with a 16-byte tag gives 26 bytes, the first 10 copied to ciphertext and the last 16 to
        // tag.
        var output = new byte[cipher.GetOutputSize(plaintext.Length)];
        var length = cipher.ProcessBytes(plaintext, 0, plaintext.Length, output, 0);
        cipher.DoFinal(output, length);
        Buffer.BlockCopy(output, 0, ciphertext, 0, plaintext.Length);
        Buffer.BlockCopy(output, plaintext.Length, tag, 0, _tagSizeInBytes);
    }

    public void Decrypt(byte[] nonce, byte[] ciphertext, byte[] tag, byte[] plaintext)
    {
        var cipher = Create(false, nonce);
        // The decrypting cipher expects the tag right after the ciphertext, so the two arrays are
        // joined first.
        var input = new byte[ciphertext.Length + tag.Length];
        Buffer.BlockCopy(ciphertext, 0, input, 0, ciphertext.Length);
        Buffer.BlockCopy(tag, 0, input, ciphertext.Length, tag.Length);
        var output = new byte[cipher.GetOutputSize(input.Length)];
        try
        {
            var length = cipher.ProcessBytes(input, 0, input.Length, output, 0);
            // DoFinal checks the tag and throws InvalidCipherTextException on a mismatch, which is
            // rethrown as the CryptographicException callers of AesGcm catch.
            cipher.DoFinal(output, length);
        }
        catch (InvalidCipherTextException e)
        {
            throw new CryptographicException("The computed authentication tag did not match the input authentication tag.", e);
        }

        Buffer.BlockCopy(output, 0, plaintext, 0, ciphertext.Length);
    }

    private GcmBlockCipher Create(bool forEncryption, byte[] nonce)
    {
        var cipher = new GcmBlockCipher(new AesEngine());
        // AeadParameters takes the tag size in bits: 16 bytes become 128.
        cipher.Init(forEncryption, new AeadParameters(new KeyParameter(_key), _tagSizeInBytes * 8, nonce));
        return cipher;
    }

    public void Dispose()
    {
    }
}
