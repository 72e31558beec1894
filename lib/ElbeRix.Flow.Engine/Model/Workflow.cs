using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A compiled workflow: Identity names the workflow, Version the compiled version of it. It
    /// holds its steps (each step registers itself when made), the entry points runs start from
    /// and the workflows embedded in it (subworkflows, seeds).
    /// </summary>
    public class Workflow
    {
        private readonly List<WorkflowStep> steps = new List<WorkflowStep>();
        private readonly List<WorkflowEntryPoint> entryPoints = new List<WorkflowEntryPoint>();
        private readonly List<Workflow> embeddedWorkflows = new List<Workflow>();

        public Workflow(Guid identity, Guid version)
        {
            Identity = identity;
            Version = version;
        }

        public Guid Identity { get; }

        public Guid Version { get; }

        public IEnumerable<WorkflowStep> AllSteps => steps;

        public IEnumerable<WorkflowEntryPoint> EntryPoints => entryPoints;

        public IEnumerable<Workflow> EmbeddedWorkflows => embeddedWorkflows;

        internal void Register(WorkflowStep step)
        {
            steps.Add(step);
        }

        /// <summary>
        /// Gives back the entry point, so it can be connected in the same expression.
        /// </summary>
        public T AddEntryPoint<T>(T entryPoint) where T : WorkflowEntryPoint
        {
            entryPoints.Add(entryPoint);
            return entryPoint;
        }

        public void EmbedWorkflow(Workflow workflow)
        {
            embeddedWorkflows.Add(workflow);
        }
    }
}
