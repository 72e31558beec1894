/*
 * Hashes text with SHA-256 and returns the 32 bytes as 64 lower-case hex digits, two per byte
 * through the x2 format.
 */
using System.Security.Cryptography;
using System.Text;

namespace ElbeRix.Cryptography
{
    public static class HashProvider
    {
        /// <summary>
        /// SHA-256 of the text's UTF-8 bytes as lower-case hex.
        /// </summary>
        public static string ComputeHash(string text)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                // Capacity is two hex characters per byte.
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    builder.Append(b.ToString("x2"));
                return builder.ToString();
            }
        }
    }
}
