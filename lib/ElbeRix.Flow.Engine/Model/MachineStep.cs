/*
 * Holds the settings of a connector step and makes a MachineStepInstance for each run; the step
 * object itself keeps no run state. The constructor replaces a null module list, client message or
 * parameter sequence with an empty one, so readers of those properties never meet null. The other
 * values are kept exactly as passed, so TargetVariableName, OfflineScript and the connector names
 * may be null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A connector step: the run hands the connector task ConnectorTaskId (of the workflow's
    /// connector task collection), with the parameters filled from the variables, to the
    /// context's connector task executor and keeps the results in TargetVariableName.
    /// </summary>
    public class MachineStep : SingleConnectionStep
    {
        public MachineStep(Workflow workflow, Guid identity, Guid connectorId, List<Guid> moduleIds, string connectorTaskId, string connectorInstanceName,
            LocalizedTemplateString clientMessage, IEnumerable<TaskParameterTemplate> parameters, bool isReversible, string targetVariableName,
            string offlineScript, IEnumerable<DataNode> dataNodes)
            : base(workflow, identity, dataNodes)
        {
            ConnectorId = connectorId;
            // A non-null list is kept as the same instance, not copied, so later changes the
            // caller makes to it show through ModuleIds.
            ModuleIds = moduleIds ?? new List<Guid>();
            ConnectorTaskId = connectorTaskId;
            ConnectorInstanceName = connectorInstanceName;
            ClientMessage = clientMessage ?? LocalizedTemplateString.Empty;
            // The parameters are copied into a new list, so the given sequence is enumerated once
            // here and later changes to it are not seen.
            Parameters = (parameters ?? Enumerable.Empty<TaskParameterTemplate>()).ToList();
            IsReversible = isReversible;
            TargetVariableName = targetVariableName;
            OfflineScript = offlineScript;
        }

        public Guid ConnectorId { get; }
        public IReadOnlyList<Guid> ModuleIds { get; }
        public string ConnectorTaskId { get; }
        public string ConnectorInstanceName { get; }
        public LocalizedTemplateString ClientMessage { get; }
        public IReadOnlyList<TaskParameterTemplate> Parameters { get; }
        public bool IsReversible { get; }
        public string TargetVariableName { get; }
        public string OfflineScript { get; }

        public override IEnumerable<string> GetNamesOfUsedVariables()
        {
            // Only the target counts as a used variable, and a null or empty name gives no names
            // at all; the parameter templates are not reported here.
            return string.IsNullOrEmpty(TargetVariableName) ? Enumerable.Empty<string>() : new[] { TargetVariableName };
        }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            // A fresh instance is made on every call; the trinkets and context are not used to
            // build it.
            return new MachineStepInstance(this);
        }
    }
}
