/*
 * Models a step that holds an ordered list of Assignment objects. The short constructor gives the
 * step a fresh identity and no data nodes, and the instance type depends on whether the list is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// Sets variables from templates. A step without assignments does nothing and goes on.
    /// </summary>
    public class AssignmentStep : SingleConnectionStep
    {
        public AssignmentStep(Workflow workflow, params Assignment[] assignments)
            : this(workflow, Guid.NewGuid(), assignments, Enumerable.Empty<DataNode>())
        {
        }

        public AssignmentStep(Workflow workflow, Guid identity, IEnumerable<Assignment> assignments, IEnumerable<DataNode> dataNodes)
            : base(workflow, identity, dataNodes)
        {
            // ToList copies the sequence, so later changes to the caller's sequence do not reach
            // the step; null becomes an empty list.
            Assignments = (assignments ?? Enumerable.Empty<Assignment>()).ToList();
        }

        public IReadOnlyList<Assignment> Assignments { get; }

        /// <summary>
        /// Only the targets count as used; variables read inside the value templates are not
        /// listed, and a repeated target appears once per assignment.
        /// </summary>
        public override IEnumerable<string> GetNamesOfUsedVariables() => Assignments.Select(a => a.TargetVariable);

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return Assignments.Count == 0 ? new ForwardingStepInstance(this) : new ScriptedStepInstance(this);
        }
    }
}
