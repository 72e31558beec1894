using System.Collections.Generic;
using ElbeRix.Flow.Connector.TaskAuthorization;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Diagnostic;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Serialization;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// One step's work for a connector, parsed from the step's task element.
    /// </summary>
    public interface IFlowConnectorTask
    {
        /// <summary>
        /// The inputs the task reads, each computed from a template when the step runs; Execute
        /// gets them under these names.
        /// </summary>
        IEnumerable<TaskParameterTemplate> GetParameterTemplates(IVariableSpace variableSpace);

        /// <summary>
        /// The variable the step's result is stored in, or null when it gives none.
        /// </summary>
        WorkflowVariable GetOutputVariable(string targetName, IVariableSpace variableSpace);

        bool IsReversible { get; }

        string DesignerDescription { get; }

        Trinket Execute(IReadOnlyDictionary<string, Trinket> input, string userName, string password, IEnumerable<ITaskAuthorization> taskAuthorization,
            ITreasurer treasurer, IPackingKit packingKit, ITableTrinketFactory tableFactory, TimeMeasurement timeMeasurement);

        bool TrySearch(SearchCondition searchCondition, out SearchMatch searchMatch);

        IEnumerable<TaskConfigurationError> FindErrors(IVariableSpace variableSpace);

        IAuthorizationRequirements GetTaskAuthorizationRequirements(IAuthorizationConfiguration configuration = null);
    }
}
