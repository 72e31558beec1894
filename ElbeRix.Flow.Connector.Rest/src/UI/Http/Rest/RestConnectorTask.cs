/*
 * Runtime model of one REST task built from its XML element: the constructor deserializes a
 * RestTaskConfig, and search, designer text and error checks all read from it. The editor calls
 * ParseRestTaskConfig too, so both sides read the XML the same way. The task exposes no parameter
 * templates and no output variable.
 */
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.Util;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Framework;
using ElbeRix.Framework.Diagnostic;
using ElbeRix.Framework.DotNet;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ElbeRix.Flow.Connector.UI.Http.Rest
{
    public class RestConnectorTask : FlowConnectorTask, IFlowConnectorTask
    {
        public RestTaskConfig TaskConfig { get; }
        public RestConnectorTask(XElement element)
        {
            TaskConfig = ParseRestTaskConfig(element);
        }


        /// <summary>
        /// Never returns null: a null element or a null deserialization result both give an empty
        /// config. The element goes to the serializer through its XML text.
        /// </summary>
        public static RestTaskConfig ParseRestTaskConfig(XElement element)
        {
            if (element == null)
                return new RestTaskConfig();

            return XmlSerializerFactory<RestTaskConfig>.Deserialize(new StringReader(element.ToString())) ?? new RestTaskConfig();
        }


        public IEnumerable<TaskParameterTemplate> GetParameterTemplates(IVariableSpace variableSpace)
            => new List<TaskParameterTemplate>();


        public WorkflowVariable GetOutputVariable(string targetName, IVariableSpace variableSpace)
            => null;


        public bool IsReversible => false;

        public string DesignerDescription => "REST call to " + TaskConfig.Url;

        /// <summary>
        /// Only the URL is matched, not the method; when nothing matches, searchMatch is reset to
        /// null.
        /// </summary>
        public bool TrySearch(SearchCondition searchCondition, out SearchMatch searchMatch)
        {
            if (WorkflowSearch.TryMatchString(this.TaskConfig.Url, searchCondition, out searchMatch))
                return true;
            searchMatch = null;
            return false;
        }

        public IEnumerable<TaskConfigurationError> FindErrors(IVariableSpace variableSpace)
        {
            // Checks the method and URL template strings against the variable space, passing no
            // variable usage.
            foreach (TaskConfigurationError error in TaskConfig.GetNonBinaryTemplateStrings().SelectMany(s => TemplateStringChecking.FindErrorsForStringOutput(s, variableSpace, (VariableUsage)null)))
                yield return error;
        }

    }
}
