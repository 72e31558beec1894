using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A checkpoint: the run reports its title and text (in the session's language, with the
    /// values filled in) to the context's checkpoint tracker and goes on.
    /// </summary>
    public class CheckpointStep : SingleConnectionStep
    {
        public CheckpointStep(Workflow workflow, Guid identity, LocalizedTemplateString title, LocalizedTemplateString text, IEnumerable<DataNode> dataNodes)
            : base(workflow, identity, dataNodes)
        {
            Title = title ?? LocalizedTemplateString.Empty;
            Text = text ?? LocalizedTemplateString.Empty;
        }

        public LocalizedTemplateString Title { get; }
        public LocalizedTemplateString Text { get; }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext.SessionContext?.LanguageCode;
            return new CheckpointStepInstance(this, Title.Resolve(language, trinkets), Text.Resolve(language, trinkets));
        }
    }
}
