using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A step of a compiled workflow. It is registered with its workflow when made, is joined to
    /// the steps after it by its connections, and makes the instance a run goes through when it
    /// reaches the step.
    /// </summary>
    public abstract class WorkflowStep
    {
        protected WorkflowStep(Workflow workflow, IEnumerable<DataNode> dataNodes)
            : this(workflow, Guid.NewGuid(), dataNodes)
        {
        }

        protected WorkflowStep(Workflow workflow, Guid identity, IEnumerable<DataNode> dataNodes)
        {
            Workflow = workflow;
            Identity = identity;
            DataNodes = (dataNodes ?? Enumerable.Empty<DataNode>()).ToList();
            workflow?.Register(this);
        }

        public Workflow Workflow { get; }

        /// <summary>
        /// The key of the canvas item the step was compiled from.
        /// </summary>
        public Guid Identity { get; }

        public IReadOnlyList<DataNode> DataNodes { get; }

        public string DesignerLabel { get; set; }

        /// <summary>
        /// The lane the step runs in; null for steps drawn outside any swimlane.
        /// </summary>
        public Lane Lane { get; set; }

        /// <summary>
        /// Sets the lane and gives back the step.
        /// </summary>
        public WorkflowStep InLane(Lane lane)
        {
            Lane = lane;
            return this;
        }

        /// <summary>
        /// Puts the replacement in this step's place: every connection of the workflow that led
        /// here leads to the replacement, and this step leaves the workflow.
        /// </summary>
        public void Replace(WorkflowStep replacement)
        {
            if (Workflow == null) return;
            foreach (var connection in Workflow.AllSteps.ToList().SelectMany(s => s.AllConnections).Where(c => c.Target == this))
                connection.ReplaceTarget(replacement);
            if (replacement.Lane == null) replacement.Lane = Lane;
            Workflow.Unregister(this);
        }

        public virtual bool ClearsVariableHistory => false;

        public virtual bool ScopeChange => false;

        public abstract IEnumerable<Connection> AllConnections { get; }

        public abstract void Disconnect(Connection connection);

        /// <summary>
        /// The steps this step's connections lead to.
        /// </summary>
        public IEnumerable<WorkflowStep> ConnectedSteps => AllConnections.Where(c => c.Target != null).Select(c => c.Target);

        public abstract IEnumerable<string> GetNamesOfUsedVariables();

        /// <summary>
        /// The instance a run goes through when it reaches this step, made with the values the
        /// step sees.
        /// </summary>
        public WorkflowStepInstance Instantiate(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return CreateInstance(trinkets, runtimeContext);
        }

        protected abstract WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext);

        public override string ToString() => DesignerLabel ?? GetType().Name;
    }
}
