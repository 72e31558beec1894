/*
 * Holds the HTTP method and URL of a REST task, which the task and its editor serialize to and
 * from XML, and exposes both values as template strings for checking.
 */
using ElbeRix.Flow.Engine.Text;
using System.Collections.Generic;

namespace ElbeRix.Flow.Connector
{
    public class RestTaskConfig
    {
        public string Method { get; set; } = "";
        public string Url { get; set; } = "";

        /// <summary>
        /// True when either value is null, empty or only whitespace; the editor reports such a
        /// config as not acceptable.
        /// </summary>
        public bool IsEmpty => string.IsNullOrWhiteSpace(Method) || string.IsNullOrWhiteSpace(Url);

        public IEnumerable<TemplateString> GetAllTemplateStrings() => GetTemplateStrings();

        public IEnumerable<TemplateString> GetNonBinaryTemplateStrings() => GetTemplateStrings();

        private IEnumerable<TemplateString> GetTemplateStrings()
        {
            return new List<TemplateString>()
            {
                new TemplateString(Method),
                new TemplateString(Url)
            };
        }
    }
}
