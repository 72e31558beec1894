/*
 * Holds a checkpoint's filled-in title and text and, when run, reports them to the execution
 * context under the identity of the step's workflow.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Runtime.Step
{
    /// <summary>
    /// A checkpoint as the run passes it, with its title and text filled in.
    /// </summary>
    public class CheckpointStepInstance : WorkflowStepInstance
    {
        public CheckpointStepInstance(CheckpointStep step, string title, string text)
            : base(step)
        {
            Title = title;
            Text = text;
        }

        public string Title { get; }

        public string Text { get; }

        public override Task<IEnumerable<NamedTrinket>> ExecuteAsync(ITrinketSpace trinkets, IExecutionContext runtimeContext, CancellationToken cancellationToken)
        {
            runtimeContext.ReportCheckpoint(Step.Workflow.Identity, Title, Text);
            // A checkpoint yields no values and does its work synchronously, so an already
            // completed task is returned.
            return Task.FromResult(Enumerable.Empty<NamedTrinket>());
        }
    }
}
