using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A user step the user keeps pinned beside the run: its items are shown, with its icon and
    /// colour, and the run goes on at once.
    /// </summary>
    public class PinnedStep : SingleConnectionStep
    {
        public PinnedStep(Workflow workflow, Guid identity, InteractionItemTemplate[] itemTemplates, string iconStringName, int backgroundColorIndex, IEnumerable<DataNode> dataNodes)
            : base(workflow, identity, dataNodes)
        {
            ItemTemplates = itemTemplates ?? new InteractionItemTemplate[0];
            IconStringName = iconStringName;
            BackgroundColorIndex = backgroundColorIndex;
        }

        public IReadOnlyList<InteractionItemTemplate> ItemTemplates { get; }
        public string IconStringName { get; }
        public int BackgroundColorIndex { get; }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new PinnedStepInstance(this);
        }
    }
}
