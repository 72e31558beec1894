/*
 * Represents one configured send-mail step in a workflow. The task's settings are deserialized
 * from its XML element into TaskConfig, and the designer gets parameter templates, search matches
 * and error checks from them. At run time Execute overwrites those fields with the evaluated input
 * values and turns the attachment input into providers. It then passes the result to EmailExecutor
 * together with the connector configuration. Because Execute writes into TaskConfig, that instance
 * afterwards holds the last evaluated values instead of the configured template text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Flow.Connector.TaskAuthorization;
using ElbeRix.Framework.Diagnostic;
using ElbeRix.Framework.DotNet;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Serialization;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Connector
{
    public class EmailConnectorTask :FlowConnectorTask, IFlowConnectorTask
    {
        private readonly EMailConnectorConfiguration configuration;

        public EmailTaskConfig TaskConfig { get; }

        public EmailConnectorTask(XElement element, EMailConnectorConfiguration configuration)
        {
            this.configuration = configuration;
            TaskConfig = ParseEmailTaskConfig(element);
        }

        public static EmailTaskConfig ParseEmailTaskConfig(XElement element)
        {
            if (element == null)
                return new EmailTaskConfig();
            // The element is turned back into text and read by the XML serializer; a null result
            // falls back to an empty config, so TaskConfig is never null.
            return XmlSerializerFactory<EmailTaskConfig>.Deserialize(new StringReader(element.ToString())) ?? new EmailTaskConfig();
        }

        public IEnumerable<TaskParameterTemplate> GetParameterTemplates(IVariableSpace variableSpace)
        {
            // Each name here matches a key in TrinketKeys, and CalculateScripts uses those keys to
            // find the evaluated value for each field in the input dictionary.
            return new List<TaskParameterTemplate>
            {
                new TaskParameterTemplate("from", TemplateString.Parse(TaskConfig.From)),
                new TaskParameterTemplate("to", TemplateString.Parse(TaskConfig.To)),
                new TaskParameterTemplate("cc", TemplateString.Parse(TaskConfig.Cc)),
                new TaskParameterTemplate("bcc", TemplateString.Parse(TaskConfig.Bcc)),
                new TaskParameterTemplate("subject", TemplateString.Parse(TaskConfig.Subject)),
                new TaskParameterTemplate("body", TemplateString.Parse(TaskConfig.Body)),
                new TaskParameterTemplate("attachments", TemplateString.Parse(TaskConfig.AttachmentScript)),
            };
        }

        public WorkflowVariable GetOutputVariable(string targetName, IVariableSpace variableSpace)
        {
            // Sending mail produces no output variable.
            return null;
        }

        public bool IsReversible { get { return false; } }
        
        public string DesignerDescription { get { return "Send E-mail to " + TaskConfig.To; } }

        public Trinket Execute(IReadOnlyDictionary<string, Trinket> input, string userName, string password, IEnumerable<ITaskAuthorization> taskAuthorization, ITreasurer treasurer, IPackingKit packingKit, ITableTrinketFactory tableFactory,
            TimeMeasurement timeMeasurement)
        {
            // Checked before evaluation, against the configured text: a task lacking To or Subject
            // fails here, before any input is read.
            if (TaskConfig.IsEmpty)
                throw new NotSupportedException("Empty EmailTaskConfig");

            var trinkets = new ReadOnlyDictionaryTrinketSpace(input);

            // Must run before the recipient check and the send, because it replaces the config
            // fields with the evaluated inputs.
            CalculateScripts(trinkets);

            // Checked again after evaluation, because a non-empty To template can evaluate to an
            // empty string.
            if (string.IsNullOrEmpty(TaskConfig.To))
                throw new ConnectorException("Recipient e-mail cannot be empty for connector.");

            var emailExecutor = new EmailExecutor(configuration);
            // The caller's user name and password are passed through; EmailExecutor uses them only
            // when authentication is configured and they are not blank.
            return emailExecutor.Execute(TaskConfig, userName, password);
        }

        public bool TrySearch(SearchCondition searchCondition, out SearchMatch searchMatch)
        {
            // Fields are tried in a fixed order and the first match is returned, so a term found
            // in both From and Subject reports the From match.
            if (WorkflowSearch.TryMatchString(TaskConfig.From, searchCondition, out searchMatch))
                return true;
            if (WorkflowSearch.TryMatchString(TaskConfig.Body, searchCondition, out searchMatch))
                return true;
            if (WorkflowSearch.TryMatchString(TaskConfig.To, searchCondition, out searchMatch))
                return true;
            if (WorkflowSearch.TryMatchString(TaskConfig.AttachmentScript, searchCondition, out searchMatch))
                return true;
            if (WorkflowSearch.TryMatchString(TaskConfig.Bcc, searchCondition, out searchMatch))
                return true;
            if (WorkflowSearch.TryMatchString(TaskConfig.Cc, searchCondition, out searchMatch))
                return true;
            if (WorkflowSearch.TryMatchString(TaskConfig.Subject, searchCondition, out searchMatch))
                return true;

            // The out value must be assigned on the failure path; null signals no match.
            searchMatch = null;
            return false;
        }

        private void CalculateScripts(ITrinketSpace trinkets)
        {
            // Each text field is overwritten with its evaluated input converted to a string
            // trinket, which replaces the template text parsed from XML.
            TaskConfig.From = trinkets.Read(TrinketKeys.FROM).Convert<StringTrinket>().Value;
            TaskConfig.To = trinkets.Read(TrinketKeys.TO).Convert<StringTrinket>().Value;
            TaskConfig.Cc = trinkets.Read(TrinketKeys.CC).Convert<StringTrinket>().Value;
            TaskConfig.Bcc = trinkets.Read(TrinketKeys.BCC).Convert<StringTrinket>().Value;
            TaskConfig.Body = trinkets.Read(TrinketKeys.BODY).Convert<StringTrinket>().Value;
            TaskConfig.Subject = trinkets.Read(TrinketKeys.SUBJECT).Convert<StringTrinket>().Value;
            // ToList forces the lazy conversion now, so the table reader is opened and closed
            // inside this call rather than during sending.
            TaskConfig.AttachmentsData = ConvertAttachments(trinkets.Read(TrinketKeys.ATTACHMENTS)).ToList();
        }

        private IEnumerable<EmailAttachmentProvider> ConvertAttachments(Trinket trinket)
        {
            // A table yields one provider per row and a single record yields one. Any other
            // trinket yields none, so no attachments are sent.
            if (trinket is TableTrinket)
            {
                var table = (TableTrinket) trinket;
                // The reader is disposed when enumeration ends. Each row becomes a record built
                // with the table's field names, so ConvertAttachment can look up members by name.
                using (var reader = table.GetReader())
                    while (reader.Read())
                        yield return ConvertAttachment(reader.ToRecordTrinket(table.FieldNames));
            }
            else if (trinket is RecordTrinket)
            {
                yield return ConvertAttachment(trinket as RecordTrinket);
            }
        }

        private EmailAttachmentProvider ConvertAttachment(RecordTrinket record)
        {
            // Only the file name and data members of the file record are used; the stream itself
            // is not read until the mail is built.
            var fileName = record[RecordVariable.FileRecordFilenameMember].Convert<StringTrinket>().Value;
            var fileContents = record[RecordVariable.FileRecordDataMember].Convert<BinaryStreamTrinket>();
            return new EmailAttachmentProvider(fileName, fileContents);
        }

        public IEnumerable<TaskConfigurationError> FindErrors(Engine.Model.Variables.IVariableSpace variableSpace)
        {
            // The checks run with empty module and type environments, so only the workflow
            // variables in variableSpace are in scope.
            IEnvironment<IModule<Symbol>> ac = EmptyEnvironment<IModule<Symbol>>.Instance;
            var env = new VariableSpaceEnvironment(variableSpace, emptyModules: ac);
            IEnvironment<TypeConstructor> uni = EmptyEnvironment<TypeConstructor>.Instance;
            // Covers From, To, Cc, Bcc, Subject and Body; each error is reported by its message.
            foreach (var err in TaskConfig.GetNonBinaryTemplateStrings()
                .SelectMany(s => s.FindErrors(env, universe: uni, modules: EmptyEnvironment<IModule<Tau>>.Instance)))
                yield return new TaskConfigurationError(err.Item.Message, true, null);

            // The attachment script is checked on its own and only when set, since an empty script
            // means no attachments.
            if (!string.IsNullOrEmpty(TaskConfig.AttachmentScript))
            {
                var attachmentBinaryScript = FlowTextTemplate.Parse(TaskConfig.AttachmentScript);
                foreach (var binaryErr in attachmentBinaryScript.FindErrors(env, universe: uni,
                    modules: EmptyEnvironment<IModule<Tau>>.Instance))
                    yield return new TaskConfigurationError(binaryErr.Item.Message, true, null);
            }
        }
    }
}
