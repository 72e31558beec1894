/*
 * Holds one task's script configuration read from XML and answers design-time questions about it.
 * It reports which workflow variables the script references, and it matches searches against the
 * script text. The configuration is deserialized once in the constructor and shared by every
 * member. Running the task is not supported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Engine.Scripting2.Parsing;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.TaskAuthorization;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Framework.Diagnostic;
using ElbeRix.Framework.DotNet;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Serialization;

namespace ElbeRix.Flow.Connector.UI.Http.IfsCloud.OData
{
    public class IfsCloudODataConnectorTask : FlowConnectorTask, IFlowConnectorTask
    {
        public IfsCloudODataTaskConfig TaskConfig { get; }

        public IfsCloudODataConnectorTask(XElement element)
        {
            TaskConfig = ParseRestTaskConfig(element);
        }

        /// <summary>
        /// A null element gives an empty config, and a null deserialization result also falls back
        /// to an empty one, so TaskConfig is never null.
        /// </summary>
        public static IfsCloudODataTaskConfig ParseRestTaskConfig(XElement element)
        {
            return element == null
                ? new IfsCloudODataTaskConfig()
                : XmlSerializerFactory<IfsCloudODataTaskConfig>.Deserialize(new StringReader(element.ToString())) ?? new IfsCloudODataTaskConfig();
        }

        /// <summary>
        /// The script is parsed when this is called, while the filtering and mapping run lazily on
        /// enumeration. Each distinct identifier that names a variable in the space becomes a
        /// parameter templated with its name in braces. For example, identifier total becomes
        /// parameter total with template "{total}".
        /// </summary>
        public IEnumerable<TaskParameterTemplate> GetParameterTemplates(IVariableSpace variableSpace)
        {
            return
                global::Engine.Scripting2.Parsing.ExpressionParser.Instance.ParseProgram(TaskConfig.Script).AllIdentifiers().Distinct()
                    .Where(variableSpace.ContainsVariable)
                    .Select(variableSpace.GetVariable)
                    .Select(variable => new TaskParameterTemplate(variable.Name, new TemplateString("{" + variable.Name + "}")));
        }

        public WorkflowVariable GetOutputVariable(string targetName, IVariableSpace variableSpace)
        {
            return null;
        }

        public bool IsReversible => false;

        public string DesignerDescription => "IFS Cloud OData call";

        public Trinket Execute(IReadOnlyDictionary<string, Trinket> input, string userName, string password, IEnumerable<ITaskAuthorization> taskAuthorization, ITreasurer treasurer, IPackingKit packingKit, ITableTrinketFactory tableFactory, TimeMeasurement timeMeasurement)
        {
            throw new NotSupportedException();
        }

        public bool TrySearch(SearchCondition searchCondition, out SearchMatch searchMatch)
        {
            if (WorkflowSearch.TryMatchString(TaskConfig.Script, searchCondition, out searchMatch)) { return true; }

            // A failed match hands the caller a null match.
            searchMatch = null;
            return false;
        }

        public IEnumerable<TaskConfigurationError> FindErrors(IVariableSpace variableSpace)
        {
            // No errors are ever reported here; an empty script is caught only by the editor's
            // IsAcceptable.
            yield break;
        }
    }
}
