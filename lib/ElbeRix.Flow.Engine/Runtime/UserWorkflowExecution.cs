using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.State;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Engine.Runtime
{
    /// <summary>
    /// A run of a workflow that is moved forward step by step along its connections. Each
    /// MoveForward runs from where the run stands until a step waits for the user (a user step,
    /// a join), a step fails, or the run ends; the listener hears every step entered and left.
    /// The variables are kept in State; after every step the state is stored in the context's
    /// state storage.
    /// </summary>
    public class UserWorkflowExecution
    {
        private readonly object sync = new object();
        private readonly Workflow workflow;
        private readonly List<Guid> parallelExecutions;
        private readonly DateTime startTime = DateTime.Now;

        // The step the run stands at; entered: its instance (State.LastStepInstance) has been
        // made and announced, and the next move executes it.
        private WorkflowStep currentStep;
        private bool entered;
        private bool finished;

        /// <summary>
        /// A new run of the workflow version, from its user entry point, with the arguments as
        /// its first values.
        /// </summary>
        public UserWorkflowExecution(Guid workflowVersion, ICanCreateExecutionContexts contextCreator, IWorkflowSupplier workflowSupplier, ITrinketSpace arguments)
            : this(workflowVersion, contextCreator, workflowSupplier, null, arguments?.ToTrinketDictionary() ?? new TrinketDictionary(), null, null)
        {
            currentStep = workflow.EntryPoints.OfType<UserEntryPoint>().FirstOrDefault()
                          ?? throw new ProgrammerSanityException("The workflow has no user entry point.");
            State.LastStepInstance = currentStep.Instantiate(CreateTrinketSpaceForStep(State, ExecutionContext, currentStep), ExecutionContext);
            entered = true;
        }

        /// <summary>
        /// Picks up work handed over by another run: it goes on from the step the handover leads
        /// to, with the values handed over.
        /// </summary>
        public UserWorkflowExecution(DeliverableWorkflowExecution deliverable, ICanCreateExecutionContexts contextCreator, IWorkflowSupplier workflowSupplier)
            : this(deliverable.WorkflowVersion, contextCreator, workflowSupplier, deliverable.ProcessIdentity, new TrinketDictionary(deliverable.Trinkets),
                deliverable.ExecutionGroupKey, deliverable.ParallelExecutions)
        {
            currentStep = deliverable.HandoverStepInstance.Step;
            State.LastStepInstance = deliverable.HandoverStepInstance;
            entered = true;
        }

        private UserWorkflowExecution(Guid workflowVersion, ICanCreateExecutionContexts contextCreator, IWorkflowSupplier workflowSupplier, Guid? processIdentity,
            TrinketDictionary trinkets, Guid? executionGroupKey, IEnumerable<Guid> parallelExecutions)
        {
            workflow = workflowSupplier.SupplyWorkflow(workflowVersion);
            Identity = contextCreator.CreateUniqueExecutionIdentity();
            ExecutionContext = contextCreator.CreateExecutionContext(workflowVersion, Identity, processIdentity, workflowSupplier);
            State = new ExecutionState(workflowVersion, trinkets);
            CurrentExecutionGroupKey = executionGroupKey;
            parallelExecutions = (parallelExecutions ?? Enumerable.Empty<Guid>()).Concat(new[] { Identity }).Distinct().ToList();
        }

        public Guid Identity { get; }

        public IExecutionContext ExecutionContext { get; }

        /// <summary>
        /// Makes the contexts of the runs this run starts (subworkflows): its own context.
        /// </summary>
        public ICanCreateExecutionContexts ChildContextCreator => ExecutionContext;

        public ExecutionState State { get; private set; }

        /// <summary>
        /// The parallel group this run is a track of; null outside a split.
        /// </summary>
        public Guid? CurrentExecutionGroupKey { get; }

        /// <summary>
        /// The identities of all tracks of this run's parallel group, this run's among them.
        /// </summary>
        public IEnumerable<Guid> AllParallellExecutions => parallelExecutions;

        public bool IsFinished => finished;

        /// <summary>
        /// The values a step sees: the run's variables, then the context's common values.
        /// </summary>
        public ITrinketSpace CreateTrinketSpaceForStep(ExecutionState state, IExecutionContext executionContext, WorkflowStep step)
        {
            return new JoinedTrinketSpace(new[] { state.Trinkets, executionContext.CommonTrinkets });
        }

        /// <summary>
        /// Runs on until a step waits for the user, fails or the run ends. A failed step is run
        /// again by the next call; a run holding at a join stays until it may continue.
        /// </summary>
        public ExecutionResult MoveForward(IUserWorkflowExecutionListener listener)
        {
            lock (sync)
            {
                if (finished)
                    return ExecutionResult.Success;

                if (State is HoldState hold)
                {
                    if (!hold.CanContinue || !TryJoin())
                        return ExecutionResult.Success;
                }

                while (true)
                {
                    var trinkets = CreateTrinketSpaceForStep(State, ExecutionContext, currentStep);
                    if (!entered)
                    {
                        try
                        {
                            State.LastStepInstance = currentStep.Instantiate(trinkets, ExecutionContext);
                        }
                        catch (Exception e)
                        {
                            return ExecutionResult.Failed(new ExecutionFailure(currentStep, e));
                        }
                        entered = true;
                        // A run at a join holds before it is announced, so the listener sees it holding.
                        if (State.LastStepInstance is JoinStepInstance)
                            State = new HoldState(State);
                        Store();
                        listener.OnEnteredStep(State.LastStepInstance, trinkets);

                        switch (State.LastStepInstance)
                        {
                            case EndStepInstance end:
                                End(end, trinkets, listener);
                                return ExecutionResult.Success;
                            case HandoverStepInstance handover:
                                Handover(handover, listener);
                                return ExecutionResult.Success;
                            case var waiting when waiting.WaitsForUser:
                                return ExecutionResult.Success;
                        }
                    }

                    var instance = State.LastStepInstance;
                    try
                    {
                        foreach (var value in instance.ExecuteAsync(trinkets, ExecutionContext, CancellationToken.None).GetAwaiter().GetResult())
                            State.Trinkets[value.Name] = value.Trinket;
                    }
                    catch (Exception e)
                    {
                        return ExecutionResult.Failed(new ExecutionFailure(instance.Step, e));
                    }

                    listener.OnExitedStep(instance);
                    var next = instance.GetNextStepOrNull(CreateTrinketSpaceForStep(State, ExecutionContext, currentStep));
                    if (next == null)
                    {
                        // A path that stops without an end step ends the run without a result.
                        finished = true;
                        Store();
                        listener.OnFinished(null, null, null);
                        return ExecutionResult.Success;
                    }

                    currentStep = next;
                    entered = false;
                }
            }
        }

        private void End(EndStepInstance end, ITrinketSpace trinkets, IUserWorkflowExecutionListener listener)
        {
            var result = end.CreateResult(trinkets);
            var transition = end.EndStep.LinkedVersion != Guid.Empty
                ? new LinkedWorkflowTransition(end.EndStep.LinkedIdentity, end.EndStep.LinkedVersion, end.EndStep.StartVariableMappings, result)
                : null;
            ExecutionContext.RegisterEndWorkflow(workflow.Identity, startTime, State.Trinkets);
            finished = true;
            Store();
            listener.OnFinished(result, transition, null);
        }

        /// <summary>
        /// This track ends; the work from the handover on is offered as a new execution.
        /// </summary>
        private void Handover(HandoverStepInstance handover, IUserWorkflowExecutionListener listener)
        {
            var deliverable = new DeliverableWorkflowExecution(workflow.Version, ExecutionContext.ProcessIdentity, new TrinketDictionary(State.Trinkets), handover,
                CurrentExecutionGroupKey, parallelExecutions);
            finished = true;
            Store();
            listener.OnSpawned(deliverable, false);
            listener.OnFinished(null, null, handover);
        }

        /// <summary>
        /// A track of a parallel group joins through the context's dispatcher, taking the joined
        /// values; a run outside a group just goes on.
        /// </summary>
        private bool TryJoin()
        {
            var joinedState = new ExecutionState(State.WorkflowVersion, State.Trinkets) { LastStepInstance = State.LastStepInstance };
            if (CurrentExecutionGroupKey.HasValue)
            {
                if (!ExecutionContext.ParallelTrackDispatcher.TryJoinTracksByGroupKey(CurrentExecutionGroupKey.Value, Identity,
                        ExecutionContext.ProcessIdentity ?? Guid.Empty, out var joined))
                    return false;
                foreach (var key in joined.Keys.ToList())
                    joinedState.Trinkets[key] = joined.Read(key);
            }
            State = joinedState;
            return true;
        }

        /// <summary>
        /// Writes where the run stands (workflow version, step, whether it ended, the variables)
        /// as JSON under the storage's state entry.
        /// </summary>
        private void Store()
        {
            var storage = ExecutionContext.StateStorage;
            var snapshot = new Dictionary<string, object>
            {
                ["WorkflowVersion"] = State.WorkflowVersion,
                ["Step"] = currentStep?.Identity,
                ["Finished"] = finished,
                ["Trinkets"] = State.Trinkets.ToDictionary(t => t.Key, t => t.Value)
            };
            using (var writer = new StringWriter())
            {
                new JsonTrinketSerializer(new JsonTrinketEngineConverter(ExecutionContext.Treasurer)).Serialize(snapshot, writer);
                storage.StateStorage.Write(storage.StateEntryKey, writer.ToString());
            }
        }
    }
}
