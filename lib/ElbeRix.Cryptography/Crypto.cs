using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ElbeRix.Cryptography
{
    /// <summary>
    /// Encrypts secrets (passwords, client secrets) with AES under a shared secret before they are
    /// stored or sent.
    /// </summary>
    public static class Crypto
    {
        private const int KeyDerivationIterations = 1000;

        /// <summary>
        /// The shared secrets; a secret's text is its name.
        /// </summary>
        public enum SharedSecret
        {
            AdminEncryptionSharedSecret2021Sep,
            FlowSecret
        }

        public static string GetSharedSecret(SharedSecret secret = SharedSecret.AdminEncryptionSharedSecret2021Sep)
        {
            return secret.ToString();
        }

        /// <summary>
        /// AES-256 (CBC) with a key derived from the shared secret and a random salt (PBKDF2); the
        /// result is Base64 of salt, IV and cipher text, so every call gives a different text.
        /// </summary>
        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException(nameof(plainText));
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException(nameof(sharedSecret));

            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);

            using (var keyDerivation = new Rfc2898DeriveBytes(sharedSecret, salt, KeyDerivationIterations))
            using (var aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = keyDerivation.GetBytes(aes.KeySize / 8);
                aes.GenerateIV();

                using (var output = new MemoryStream())
                {
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var encryptor = aes.CreateEncryptor())
                    using (var cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                    {
                        var plainBytes = Encoding.UTF8.GetBytes(plainText);
                        cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                        cryptoStream.FlushFinalBlock();
                        return Convert.ToBase64String(output.ToArray());
                    }
                }
            }
        }
    }
}
