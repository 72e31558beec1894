using System.Security.Cryptography;

namespace Engine.Scripting2.Runtime.Lib.Cryptography;

/// <summary>
/// Settings for the CBC-style AES helpers; the provider rejects a null or empty IV.
/// </summary>
public sealed class AesOptions
{
    public required byte[] Key { get; set; } // Required raw key.
    public byte[]? IV { get; set; } // Required for both encryption and decryption.
    public CipherMode Mode { get; set; } = CipherMode.CBC; // Default CBC.
    public PaddingMode Padding { get; set; } = PaddingMode.PKCS7; // Default PKCS7.
    public int? KeySize { get; set; } // Optional explicit key size; if set should match Key length (256, 192, 128).
}
