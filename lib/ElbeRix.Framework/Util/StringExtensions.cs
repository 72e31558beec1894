namespace ElbeRix.Framework.Util
{
    public static partial class StringExtensions
    {
        /// <summary>
        /// The text itself, or the fallback when the text is null or empty.
        /// </summary>
        public static string IfNullOrEmpty(this string text, string fallback)
        {
            return string.IsNullOrEmpty(text) ? fallback : text;
        }
    }
}
