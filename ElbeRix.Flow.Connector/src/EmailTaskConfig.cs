/*
 * Carries one e-mail task's settings, which its public properties serialize to and from XML, and
 * offers them as parsed FlowTextTemplate objects for error checking. AttachmentsData is left out
 * of the XML and is filled only at run time from the evaluated attachment input.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Engine.Scripting2;

namespace ElbeRix.Flow.Connector
{
    public class EmailTaskConfig
    {
        public string From { get; set; }
        public string To { get; set; }
        public string Cc { get; set; }
        public string Bcc { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsHtml { get; set; }
        public string AttachmentScript { get; set; }

        [XmlIgnore]
        internal List<EmailAttachmentProvider> AttachmentsData { get; set; }

        /// <summary>
        /// True when To or Subject is null or empty; Execute refuses to run such a config.
        /// </summary>
        public bool IsEmpty { get { return string.IsNullOrEmpty(To) || string.IsNullOrEmpty(Subject); } }

        public IEnumerable<FlowTextTemplate> GetAllTemplateStrings()
        {
            return GetTemplateStrings(true);
        }

        public IEnumerable<FlowTextTemplate> GetNonBinaryTemplateStrings()
        {
            return GetTemplateStrings(false);
        }

        public IEnumerable<FlowTextTemplate> GetBinaryTemplateStrings()
        {
            // Yields a single template, the parsed attachment script.
            yield return FlowTextTemplate.Parse(AttachmentScript);
        }

        public EmailTaskConfig Copy()
        {
            // The copy has no AttachmentsData, so run-time attachments are not carried over.
            return new EmailTaskConfig()
            {
                From = From,
                To = To,
                Cc = Cc,
                Bcc = Bcc,
                Body = Body,
                Subject = Subject,
                IsHtml = IsHtml,
                AttachmentScript = AttachmentScript
            };
        }

        private IEnumerable<FlowTextTemplate> GetTemplateStrings(bool withBinary)
        {
            var list = new List<FlowTextTemplate>()
                {
                    FlowTextTemplate.Parse(From),
                    FlowTextTemplate.Parse(To),
                    FlowTextTemplate.Parse(Cc),
                    FlowTextTemplate.Parse(Bcc),
                    FlowTextTemplate.Parse(Subject),
                    FlowTextTemplate.Parse(Body)
                };
            // The six text fields come first in a fixed order, and the attachment template is
            // appended only when requested.
            if (withBinary)
                list.AddRange(GetBinaryTemplateStrings());
            return list;
        }
    }
}
