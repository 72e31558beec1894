using System;
using System.Threading.Tasks;

namespace Engine.Scripting2.Runtime.Lib.Cryptography;

/// <summary>
/// Abstraction over the cryptographic operations available to scripts.
/// </summary>
public interface ICryptographyProvider
{
  // --- Hashing ---

  /// <summary>Computes the SHA-256 hash of <paramref name="data"/>.</summary>
  ValueTask<byte[]> Sha256(byte[] data);

  /// <summary>Computes the SHA-512 hash of <paramref name="data"/>.</summary>
  ValueTask<byte[]> Sha512(byte[] data);

  /// <summary>
  /// Computes the SHA-1 hash of <paramref name="data"/>.
  /// </summary>
  ValueTask<byte[]> Sha1(byte[] data);

  // --- Message Authentication Codes ---

  /// <summary>Computes the HMAC-SHA256 of <paramref name="data"/> using <paramref name="key"/>.</summary>
  ValueTask<byte[]> HmacSha256(byte[] key, byte[] data);

  /// <summary>Computes the HMAC-SHA512 of <paramref name="data"/> using <paramref name="key"/>.</summary>
  ValueTask<byte[]> HmacSha512(byte[] key, byte[] data);

  // --- Random ---

  /// <summary>Generates <paramref name="size"/> random bytes.</summary>
  ValueTask<byte[]> GenerateRandomBytes(int size);

  // --- RSA (asymmetric encryption and signing) ---

  /// <summary>
  /// Encrypts <paramref name="data"/> with the RSA public key.
  /// </summary>
  ValueTask<byte[]> RsaEncrypt(byte[] publicKey, byte[] data);

  /// <summary>
  /// Decrypts <paramref name="encryptedData"/> with the RSA private key.
  /// </summary>
  ValueTask<byte[]> RsaDecrypt(byte[] privateKey, byte[] encryptedData);

  /// <summary>
  /// Generates a new RSA key pair.
  /// </summary>
  ValueTask<(byte[] privateKey, byte[] publicKey)> GenerateRsaKeyPair(int keySize = 2048);

  /// <summary>
  /// Creates a digital signature for <paramref name="data"/> with the RSA private key
  /// using PSS padding. Returns the signature bytes.
  /// </summary>
  ValueTask<byte[]> RsaSignPss(byte[] privateKey, byte[] data);

  /// <summary>
  /// Verifies a PSS digital signature against <paramref name="data"/> using the RSA public key.
  /// </summary>
  ValueTask<bool> RsaVerifyPss(byte[] publicKey, byte[] data, byte[] signature);

  // --- AES (symmetric encryption) ---

  /// <summary>
  /// Generates a new AES key of <paramref name="keySize"/> bits.
  /// </summary>
  ValueTask<byte[]> GenerateAesKey(int keySize = 256);

  /// <summary>
  /// Encrypts <paramref name="data"/> with AES using <paramref name="options"/>.
  /// </summary>
  ValueTask<byte[]> AesEncrypt(byte[] key, byte[] data, AesOptions options);

  /// <summary>
  /// Decrypts ciphertext previously produced by <see cref="AesEncrypt"/>.
  /// </summary>
  ValueTask<byte[]> AesDecrypt(byte[] key, byte[] ciphertext, AesOptions options);

  /// <summary>
  /// Encrypts <paramref name="data"/> with AES/GCM, which provides authenticated encryption.
  /// Returns ciphertext and GCM authentication tag.
  /// </summary>
  ValueTask<(byte[] ciphertext, byte[] tag)> AesGcmEncrypt(byte[] key, byte[] data, byte[] nonce);

  /// <summary>
  /// Decrypts ciphertext previously produced by <see cref="AesGcmEncrypt"/>.
  /// </summary>
  ValueTask<byte[]> AesGcmDecrypt(byte[] key, byte[] ciphertext, byte[] nonce, byte[] tag);

  // --- Key format conversion ---

  /// <summary>
  /// Imports an RSA public key from PEM format.
  /// </summary>
  ValueTask<byte[]> ImportRsaPublicKeyFromPem(string pem);

  /// <summary>
  /// Imports an RSA private key from PEM format.
  /// </summary>
  ValueTask<byte[]> ImportRsaPrivateKeyFromPem(string pem);

  /// <summary>
  /// Exports an RSA public key to PEM format.
  /// </summary>
  ValueTask<string> ExportRsaPublicKeyToPem(byte[] publicKey);

  /// <summary>
  /// Exports an RSA private key to PEM format.
  /// </summary>
  ValueTask<string> ExportRsaPrivateKeyToPem(byte[] privateKey);
}
