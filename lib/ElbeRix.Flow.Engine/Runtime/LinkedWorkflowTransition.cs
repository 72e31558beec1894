using System;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime
{
    /// <summary>
    /// The workflow an ended run links to, with the values it ended with and how they map to the
    /// linked workflow's start variables.
    /// </summary>
    public class LinkedWorkflowTransition
    {
        public LinkedWorkflowTransition(Guid workflowIdentity, Guid workflowVersion, VariableMappingCollection startVariableMappings, RecordTrinket values)
        {
            WorkflowIdentity = workflowIdentity;
            WorkflowVersion = workflowVersion;
            StartVariableMappings = startVariableMappings;
            Values = values;
        }

        public Guid WorkflowIdentity { get; }
        public Guid WorkflowVersion { get; }
        public VariableMappingCollection StartVariableMappings { get; }
        public RecordTrinket Values { get; }
    }
}
