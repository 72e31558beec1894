using System.Collections.Generic;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Runtime
{
    /// <summary>
    /// Follows a run as it is moved forward: the steps it enters (with the values they see) and
    /// leaves, the runs it hands work over to, and its end. Called on the thread that moves the run.
    /// </summary>
    public interface IUserWorkflowExecutionListener
    {
        void OnBacktrack(IEnumerable<WorkflowStepInstance> stepInstances);

        void OnEnteredStep(WorkflowStepInstance stepInstance, ITrinketSpace trinketSpace);

        void OnExitedStep(WorkflowStepInstance stepInstance);

        /// <summary>
        /// resultOrNull: the return values at an end step; nextWorkflowOrNull: the workflow the
        /// end step links to; handoverIdentity: the handover that ended this track.
        /// </summary>
        void OnFinished(RecordTrinket resultOrNull, LinkedWorkflowTransition nextWorkflowOrNull, HandoverStepInstance handoverIdentity);

        /// <summary>
        /// alreadyStarted: the engine runs the spawned execution itself.
        /// </summary>
        void OnSpawned(DeliverableWorkflowExecution execution, bool alreadyStarted);
    }
}
