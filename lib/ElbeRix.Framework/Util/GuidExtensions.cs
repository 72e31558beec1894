using System;

namespace ElbeRix.Framework.Util
{
    public static class GuidExtensions
    {
        /// <summary>
        /// The 16 bytes in URL- and file-name-safe base64 without padding: 22 characters.
        /// </summary>
        public static string ToShortGuid(this Guid guid)
        {
            return Convert.ToBase64String(guid.ToByteArray())
                .TrimEnd('=')
                .Replace('/', '_')
                .Replace('+', '-');
        }
    }
}
