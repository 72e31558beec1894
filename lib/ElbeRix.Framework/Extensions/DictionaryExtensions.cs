using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Framework.Extensions
{
    public static partial class DictionaryExtensions
    {
        /// <summary>
        /// One line for a log: "key=value, ..."; null shows as null and a byte array by its length.
        /// </summary>
        public static string ToLogString<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return string.Join(", ", dictionary.Select(pair => $"{pair.Key}={Describe(pair.Value)}"));
        }

        private static string Describe(object value)
        {
            if (value == null) return "null";
            if (value is byte[] bytes) return $"byte[{bytes.Length}]";
            return value.ToString();
        }
    }
}
