/*
 * Models the final step of a run. It holds the names of the variables to return and an optional
 * link to another workflow, with mappings for that workflow's start variables. It has no outgoing
 * connections and reports a scope change, so the scope analysis carries nothing written before it
 * onward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// The end of a run: it gives back the return variables as the run's result and may link to
    /// another workflow (LinkedVersion, Guid.Empty for none) that starts with the mapped values.
    /// </summary>
    public class EndStep : WorkflowStep
    {
        /// <summary>
        /// Gives the step a fresh random identity on every call.
        /// </summary>
        public EndStep(Workflow workflow, IEnumerable<string> returnVariableNames, Guid linkedVersion, Guid linkedIdentity, VariableMappingCollection startVariableMappings)
            : this(workflow, Guid.NewGuid(), returnVariableNames, linkedVersion, linkedIdentity, startVariableMappings)
        {
        }

        public EndStep(Workflow workflow, Guid identity, IEnumerable<string> returnVariableNames, Guid linkedVersion, Guid linkedIdentity, VariableMappingCollection startVariableMappings)
            : base(workflow, identity, Enumerable.Empty<DataNode>())
        {
            // Null names or mappings become empty defaults. The name list is copied, so later
            // changes to the caller's sequence are not seen.
            ReturnVariableNames = (returnVariableNames ?? Enumerable.Empty<string>()).ToList();
            LinkedVersion = linkedVersion;
            LinkedIdentity = linkedIdentity;
            StartVariableMappings = startVariableMappings ?? VariableMappingCollection.Empty();
        }

        public IReadOnlyList<string> ReturnVariableNames { get; }
        public Guid LinkedVersion { get; }
        public Guid LinkedIdentity { get; }
        public VariableMappingCollection StartVariableMappings { get; }

        public override bool ScopeChange => true;

        public override IEnumerable<Connection> AllConnections => Enumerable.Empty<Connection>();

        /// <summary>
        /// Does nothing, because an end step holds no connection to remove.
        /// </summary>
        public override void Disconnect(Connection connection)
        {
        }

        /// <summary>
        /// The returned names count as the used variables.
        /// </summary>
        public override IEnumerable<string> GetNamesOfUsedVariables() => ReturnVariableNames;

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new EndStepInstance(this);
        }
    }
}
