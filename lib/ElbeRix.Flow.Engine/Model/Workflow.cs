using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Engine.Model.Variables;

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
            : this(identity, version, Enumerable.Empty<Lane>())
        {
        }

        /// <summary>
        /// A workflow compiled for analysis: fresh identity and version.
        /// </summary>
        public Workflow(IEnumerable<Lane> lanes)
            : this(Guid.NewGuid(), Guid.NewGuid(), lanes)
        {
        }

        public Workflow(Guid identity, Guid version, IEnumerable<Lane> lanes)
            : this(identity, version, Guid.Empty, Guid.Empty, lanes)
        {
        }

        /// <summary>
        /// A workflow embedded in another (a subworkflow, a seed): mainIdentity and mainVersion
        /// name the workflow it belongs to.
        /// </summary>
        public Workflow(Guid identity, Guid version, Guid mainIdentity, Guid mainVersion, IEnumerable<Lane> lanes)
        {
            Identity = identity;
            Version = version;
            MainIdentity = mainIdentity;
            MainVersion = mainVersion;
            Lanes = (lanes ?? Enumerable.Empty<Lane>()).ToList();
        }

        /// <summary>
        /// A workflow of an application: its name, whether users may go back or pause, and the
        /// languages its texts are in.
        /// </summary>
        public Workflow(string workflowName, bool preventUserGoBack, bool preventUserToPause, IEnumerable<SharedLanguage> languages, Guid identity, Guid version, IEnumerable<Lane> lanes)
            : this(identity, version, lanes)
        {
            WorkflowName = workflowName;
            PreventUserGoBack = preventUserGoBack;
            PreventUserToPause = preventUserToPause;
            Languages = languages?.Select(l => l.Code).ToList();
        }

        public Guid MainIdentity { get; }

        public Guid MainVersion { get; }

        public string WorkflowName { get; }

        public bool PreventUserGoBack { get; }

        public bool PreventUserToPause { get; }

        /// <summary>
        /// The codes of the languages the workflow's texts are in; null when none were given.
        /// </summary>
        public IReadOnlyList<string> Languages { get; }

        public IReadOnlyList<Lane> Lanes { get; }

        /// <summary>
        /// The lane of a workflow drawn without swimlanes (its first lane); null without lanes.
        /// </summary>
        public Lane DefaultLane => Lanes.FirstOrDefault();

        /// <summary>
        /// The lane compiled from the swimlane of the given identifier; null when there is none.
        /// </summary>
        public Lane FindLane(Guid identity) => Lanes.FirstOrDefault(l => l.Identity == identity);

        public IReadOnlyDictionary<string, ModuleProvider> ModuleProviders { get; set; } = new Dictionary<string, ModuleProvider>();

        public IEnumerable<ComplexVariable> GlobalTypeSpace { get; set; } = Enumerable.Empty<ComplexVariable>();

        public IEnumerable<PublicPropertyTemplate> PublicProperties { get; set; } = Enumerable.Empty<PublicPropertyTemplate>();

        public InboxItemConfiguration InboxItemConfiguration { get; set; }

        public Guid Identity { get; }

        public Guid Version { get; }

        public IEnumerable<WorkflowStep> AllSteps => steps;

        public IEnumerable<WorkflowEntryPoint> EntryPoints => entryPoints;

        public IEnumerable<Workflow> EmbeddedWorkflows => embeddedWorkflows;

        internal void Register(WorkflowStep step)
        {
            steps.Add(step);
        }

        internal void Unregister(WorkflowStep step)
        {
            steps.Remove(step);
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
