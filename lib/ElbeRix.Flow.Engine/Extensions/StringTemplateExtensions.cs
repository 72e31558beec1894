using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Engine.Extensions
{
    public static partial class StringTemplateExtensions
    {
        /// <summary>
        /// The text read as a template: expressions in braces, the rest literal.
        /// </summary>
        public static TemplateString ToTemplateString(this string text) => TemplateString.Parse(text);
    }
}
