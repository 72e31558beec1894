using ElbeRix.Flow.Engine.Model.UI;

namespace ElbeRix.Flow.Engine.Extensions
{
    public static partial class LocalizedTemplateStringExtensions
    {
        /// <summary>
        /// The value, or the fallback when the value is null or holds no language.
        /// </summary>
        public static LocalizedTemplateString IfNullOrEmpty(this LocalizedTemplateString value, LocalizedTemplateString fallback)
        {
            return value == null || value.LanguageCount == 0 ? fallback : value;
        }
    }
}
