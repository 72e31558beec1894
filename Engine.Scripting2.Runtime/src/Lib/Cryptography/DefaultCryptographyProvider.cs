/*
 * Implements the cryptography provider on .NET's System.Security.Cryptography: hashing, HMAC,
 * random bytes, RSA with OAEP and PSS, AES in configurable modes and GCM, and PEM conversion. Each
 * method creates and disposes its own algorithm object, so calls share no state. All work runs
 * synchronously, and results come back in already-completed ValueTasks. RSA keys pass between
 * methods as PKCS#1 DER byte arrays. Library exceptions for bad keys or data propagate to the
 * caller.
 */
using System.Security.Cryptography;

namespace Engine.Scripting2.Runtime.Lib.Cryptography;

public class DefaultCryptographyProvider : ICryptographyProvider
{
    /// <summary>
    /// 1048576 bytes is 1 MiB, the largest buffer GenerateRandomBytes will fill.
    /// </summary>
    const int MaxRandomBytes = 1048576;

    /// <summary>
    /// Digest sizes are fixed by the algorithm: 32 bytes here, 64 for SHA-512 and 20 for SHA-1.
    /// </summary>
    public ValueTask<byte[]> Sha256(byte[] data)
    {
        using var sha = SHA256.Create();

        return new(sha.ComputeHash(data));
    }

    public ValueTask<byte[]> Sha512(byte[] data)
    {
        using var sha = SHA512.Create();

        return new(sha.ComputeHash(data));
    }

    public ValueTask<byte[]> Sha1(byte[] data)
    {
        using var sha = SHA1.Create();

        return new(sha.ComputeHash(data));
    }

    /// <summary>
    /// Keys of any length are accepted; HMAC hashes keys longer than the block size (64 bytes here,
    /// 128 for SHA-512) before use.
    /// </summary>
    public ValueTask<byte[]> HmacSha256(byte[] key, byte[] data)
    {
        using var hmac = new HMACSHA256(key);

        return new(hmac.ComputeHash(data));
    }

    public ValueTask<byte[]> HmacSha512(byte[] key, byte[] data)
    {
        using var hmac = new HMACSHA512(key);

        return new(hmac.ComputeHash(data));
    }

    public ValueTask<byte[]> GenerateRandomBytes(int size)
    {
        // The accepted range is 1 to 1048576; zero, negatives and 1048577 all throw before
        // anything is allocated.
        if (size <= 0)
        {
            throw new ArgumentException("Size must be greater than zero", nameof(size));
        }
        if (size > MaxRandomBytes)
        {
            throw new ArgumentException($"Size must not exceed {MaxRandomBytes} bytes", nameof(size));
        }

        var bytes = new byte[size];
        RandomNumberGenerator.Fill(bytes);

        return new(bytes);
    }

    // ===== Asymmetric cryptography (RSA) =====

    public ValueTask<byte[]> RsaEncrypt(byte[] publicKey, byte[] data)
    {
        // OAEP with SHA-256 limits the plaintext to key bytes minus 66: a 2048-bit key takes at
        // most 256 - 2*32 - 2 = 190 bytes, and longer data throws.
        using var rsa = RSA.Create();
        
        // Import public key in PKCS#1 DER format
        rsa.ImportRSAPublicKey(publicKey, out _);

        // Encrypt using OAEP padding (recommended over PKCS1)
        var encrypted = rsa.Encrypt(data, RSAEncryptionPadding.OaepSHA256);

        return new(encrypted);
    }

    public ValueTask<byte[]> RsaDecrypt(byte[] privateKey, byte[] encryptedData)
    {
        // Decryption must use the same OAEP-SHA256 padding as RsaEncrypt, or it throws.
        using var rsa = RSA.Create();
        
        // Import private key in PKCS#1 DER format
        rsa.ImportRSAPrivateKey(privateKey, out _);

        // Decrypt using OAEP padding
        var decrypted = rsa.Decrypt(encryptedData, RSAEncryptionPadding.OaepSHA256);

        return new(decrypted);
    }

    public ValueTask<(byte[] privateKey, byte[] publicKey)> GenerateRsaKeyPair(int keySize = 2048)
    {
        if (keySize != 2048 && keySize != 3072 && keySize != 4096)
        {
            throw new ArgumentException("RSA key size must be 2048, 3072, or 4096 bits", nameof(keySize));
        }

        using var rsa = RSA.Create();
        // Setting KeySize before exporting makes the key generated on first export that size.
        rsa.KeySize = keySize;

        // Export both keys in PKCS#1 DER format
        var privateKey = rsa.ExportRSAPrivateKey();
        var publicKey = rsa.ExportRSAPublicKey();

        return new((privateKey, publicKey));
    }

    public ValueTask<byte[]> RsaSignPss(byte[] privateKey, byte[] data)
    {
        // The signature is as long as the modulus: 256 bytes for a 2048-bit key.
        using var rsa = RSA.Create();
        rsa.ImportRSAPrivateKey(privateKey, out _);

        // Sign using PSS (Probabilistic Signature Scheme) - more secure than PKCS1
        var signature = rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);

        return new(signature);
    }

    /// <summary>
    /// A non-matching signature yields false rather than an exception, but a malformed key still
    /// throws.
    /// </summary>
    public ValueTask<bool> RsaVerifyPss(byte[] publicKey, byte[] data, byte[] signature)
    {
        using var rsa = RSA.Create();
        rsa.ImportRSAPublicKey(publicKey, out _);

        // Verify PSS signature
        var isValid = rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);

        return new(isValid);
    }

    // ===== Symmetric cryptography (AES) =====

    public ValueTask<byte[]> GenerateAesKey(int keySize = 256)
    {
        if (keySize != 128 && keySize != 192 && keySize != 256)
        {
            throw new ArgumentException("AES key size must be 128, 192, or 256 bits", nameof(keySize));
        }

        // A 256-bit request produces a 32-byte random key.
        using var aes = Aes.Create();
        aes.KeySize = keySize;
        aes.GenerateKey();

        return new(aes.Key);
    }

    public ValueTask<byte[]> AesEncrypt(byte[] key, byte[] data, AesOptions options)
    {
        using var aes = CreateConfiguredAes(key, options, isDecrypt: false);
        using var encryptor = aes.CreateEncryptor();

        // With CBC and PKCS7 the output rounds up to whole 16-byte blocks, adding a full block
        // when the input is already aligned: 20 bytes become 32, and 16 bytes also become 32.
        var encrypted = encryptor.TransformFinalBlock(data, 0, data.Length);

        return new(encrypted);
    }

    public ValueTask<byte[]> AesDecrypt(byte[] key, byte[] ciphertext, AesOptions options)
    {
        using var aes = CreateConfiguredAes(key, options, isDecrypt: true);
        using var decryptor = aes.CreateDecryptor();

        var decrypted = decryptor.TransformFinalBlock(ciphertext, 0, ciphertext.Length);

        return new(decrypted);
    }

    /// <summary>
    /// Returns an Aes that the caller must dispose. The KeySize check runs before Key is assigned,
    /// and assigning Key sets the key size from the key's actual length, so a key of invalid length
    /// throws there. An IV is demanded whatever the mode, and its length must match the 16-byte
    /// block size or the setter throws.
    /// </summary>
    private static Aes CreateConfiguredAes(byte[] key, AesOptions options, bool isDecrypt)
    {
        if (options is null) throw new ArgumentNullException(nameof(options));

        var aes = Aes.Create();
        aes.Mode = options.Mode;
        aes.Padding = options.Padding;
        if (options.KeySize.HasValue)
        {
            if (options.KeySize.Value != 128 && options.KeySize.Value != 192 && options.KeySize.Value != 256)
            {
                throw new ArgumentException("AES key size must be 128, 192, or 256 bits", nameof(options));
            }
            aes.KeySize = options.KeySize.Value; // informs algorithm; actual key length governs
        }

        aes.Key = key;

        if (options.IV is null || options.IV.Length == 0)
        {
            if (isDecrypt)
            {
                throw new ArgumentException("An IV must be provided for AES decryption.", nameof(options));
            }
            throw new ArgumentException("An IV must be provided for AES encryption.", nameof(options));
        }
        aes.IV = options.IV;

        return aes;
    }

    public ValueTask<(byte[] ciphertext, byte[] tag)> AesGcmEncrypt(byte[] key, byte[] data, byte[] nonce)
    {
        if (nonce.Length != 12)
        {
            throw new ArgumentException("Nonce must be exactly 12 bytes for AES-GCM", nameof(nonce));
        }

        // The tag length is fixed at the largest allowed, 16 bytes, and decryption must use the
        // same length.
        using var aesGcm = new AesGcm(key, AesGcm.TagByteSizes.MaxSize);

        // GCM does not pad, so the ciphertext is exactly as long as the input: 100 bytes give 100
        // bytes plus a separate 16-byte tag.
        var ciphertext = new byte[data.Length];
        var tag = new byte[AesGcm.TagByteSizes.MaxSize];

        aesGcm.Encrypt(nonce, data, ciphertext, tag);

        return new((ciphertext, tag));
    }

    public ValueTask<byte[]> AesGcmDecrypt(byte[] key, byte[] ciphertext, byte[] nonce, byte[] tag)
    {
        if (nonce.Length != 12)
        {
            throw new ArgumentException("Nonce must be exactly 12 bytes for AES-GCM", nameof(nonce));
        }

        using var aesGcm = new AesGcm(key, AesGcm.TagByteSizes.MaxSize);

        var plaintext = new byte[ciphertext.Length];
        // Throws if the tag does not match the key, nonce and ciphertext, so no unauthenticated
        // plaintext is returned.
        aesGcm.Decrypt(nonce, ciphertext, tag, plaintext);

        return new(plaintext);
    }

    // ===== Key import/export =====

    public ValueTask<byte[]> ImportRsaPublicKeyFromPem(string pem)
    {
        using var rsa = RSA.Create();
        // The export normalises whatever RSA PEM form was imported to PKCS#1 DER, so a private-key
        // PEM also yields its public half here.
        rsa.ImportFromPem(pem);
        var exportedKey = rsa.ExportRSAPublicKey();
        return new(exportedKey);
    }

    public ValueTask<byte[]> ImportRsaPrivateKeyFromPem(string pem)
    {
        using var rsa = RSA.Create();
        rsa.ImportFromPem(pem);
        // A PEM holding only a public key imports, but exporting the private key then throws.
        var exportedKey = rsa.ExportRSAPrivateKey();
        return new(exportedKey);
    }

    public ValueTask<string> ExportRsaPublicKeyToPem(byte[] publicKey)
    {
        using var rsa = RSA.Create();
        rsa.ImportRSAPublicKey(publicKey, out _);
        var pem = rsa.ExportRSAPublicKeyPem();
        return new(pem);
    }

    public ValueTask<string> ExportRsaPrivateKeyToPem(byte[] privateKey)
    {
        using var rsa = RSA.Create();
        rsa.ImportRSAPrivateKey(privateKey, out _);
        var pem = rsa.ExportRSAPrivateKeyPem();
        return new(pem);
    }
}
