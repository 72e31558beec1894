/*
 * XML-serializable task settings holding a single script string that defaults to empty. IsEmpty is
 * left out of serialization and counts a whitespace-only script as empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Connector.UI.Http.IfsCloud.OData
{
    public class IfsCloudODataTaskConfig
    {
        [XmlIgnore()]
        public bool IsEmpty => string.IsNullOrWhiteSpace(Script);

        public IEnumerable<TemplateString> GetAllTemplateStrings()
        {
            return GetTemplateStrings();
        }

        public IEnumerable<TemplateString> GetNonBinaryTemplateStrings()
        {
            return GetTemplateStrings();
        }

        /// <summary>
        /// Both public getters return this same shape: a fresh one-element list wrapping the
        /// current script.
        /// </summary>
        private IEnumerable<TemplateString> GetTemplateStrings()
        {
            return new List<TemplateString>
            {
                new TemplateString(Script)
            };
        }
        public string Script { get; set; } = "";
    }
}
