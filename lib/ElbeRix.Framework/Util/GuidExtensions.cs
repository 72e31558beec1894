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

        /// <summary>
        /// Reads a Guid written by ToShortGuid; Guid.Empty when the text is not one.
        /// </summary>
        public static Guid ParseShortGuid(this string shortGuid)
        {
            if (shortGuid == null || shortGuid.Length != 22)
            {
                return Guid.Empty;
            }

            try
            {
                return new Guid(Convert.FromBase64String(shortGuid.Replace('_', '/').Replace('-', '+') + "=="));
            }
            catch (FormatException)
            {
                return Guid.Empty;
            }
        }
    }
}
