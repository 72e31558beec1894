/*
 * Connects one running user workflow execution to the designer's debugger UI. The engine calls the
 * listener callbacks on a worker thread. OnEnteredStep maps the step to its canvas item,
 * highlights it and may pause in DebugStep. It then installs a tester control in DebuggerControl
 * through the editor's Invoke. The pause mode lives in the DebugState field: Next/Forward pub/sub
 * messages and breakpoints change it, and the blocked engine thread polls it. A subworkflow gets a
 * child listener from the debug session. That child is shown as a debugger tab and hands control
 * back through SubworkflowFinished. Once ExitDebugger runs, later engine callbacks are ignored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Compilation;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.Debugging;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.DebugClient;
using ElbeRix.Flow.Designer.DebugClient.Exceptions;
using ElbeRix.Flow.Designer.DebugClient.UI;
using ElbeRix.Flow.Designer.DebugClient.UI.Controls;
using ElbeRix.Flow.Designer.Services.Breakpoints;
using ElbeRix.Flow.Designer.Util.PublishSubscribeData.TestBenchBreakpoint;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Runtime.UI;
using static ElbeRix.Framework.Util.Monads;
using PublishSubscribe.Extension;

namespace ElbeRix.Flow.Designer.Debugging
{
    /// <summary>
    /// Each execution has its own listener; a subworkflow run gets a separate instance with
    /// isSubworkflow set, and the parent holds it in the subworkflow field.
    /// </summary>
    public class DebugExecutionListener : IUserWorkflowExecutionListener
    {
        private readonly WorkflowCompilationResult            compiled;
        private readonly Action<IEnumerable<DeliverableWorkflowExecution>, AdminSession> onSpawned;
        private readonly DebugSession                         debugSession;
        private readonly bool                                 isSubworkflow;
        private readonly DebugExecutionHandlers               executionHandlers;
        private readonly AdminSession                         adminSession;

        /// <summary>
        /// Editor and tab pairs to return to, restored by PopEditor when a PopStepInstance is
        /// entered; this class only pops from it.
        /// </summary>
        private readonly Stack<IncludedWorkflowInfo>                      stackedIncludedWorkflowEditors = new Stack<IncludedWorkflowInfo>();
        /// <summary>
        /// Holds one entry per open subworkflow editor: pushed in RunSubworkflow and popped in
        /// OnSubworkflowFinished or ExitDebugger.
        /// </summary>
        private readonly Stack<WorkflowModelControl> stackedSubworkflowEditors = new Stack<WorkflowModelControl>();


        // Global identification for this listener when trans between multiple listeners
        public Guid ListenerGuid;

        // The workflow viewer that is currently active
        private WorkflowModelControl currentEditor;

        // Current dockable workflow tab from where execution started
        private FlowCanvasDockable currentTab;
        /// <summary>
        /// Set by HandoverStepEntered when the handover leads on to a real step; OnFinished then
        /// removes this listener's debugger tab.
        /// </summary>
        private bool closeTabAfterFinish;
        /// <summary>
        /// Set by ExitDebugger; OnEnteredStep, OnFinished and OnSpawned return at once while it is
        /// true.
        /// </summary>
        private bool terminated = false;
        /// <summary>
        /// The child listener while a subworkflow runs, null otherwise.
        /// </summary>
        private DebugExecutionListener subworkflow;
        public FlowDebuggerDockable DebuggerDockable { get; set; }
        /// <summary>
        /// Assigned by the parent in RunSubworkflow and invoked from OnFinished on a subworkflow
        /// listener.
        /// </summary>
        public Action SubworkflowFinished;
        public DebuggerControl DebuggerControl { get; }

        public UserWorkflowExecution Execution { get; }

        /// <summary>
        /// Null when the child context creator is not an IExecutionContext.
        /// </summary>
        private ITrinketSpace CommonTrinkets =>
            (Execution.ChildContextCreator as IExecutionContext)?.CommonTrinkets;

        /// <summary>
        /// True for a subworkflow listener itself, or for a parent that currently has a live child.
        /// </summary>
        public bool HasRunningSubworkflow => isSubworkflow || subworkflow != null;

        /// <summary>
        /// Union drops duplicates, so the starting tab appears once even if it is also on the
        /// stack.
        /// </summary>
        public IEnumerable<FlowCanvasDockable> ActiveEditors =>
            this.stackedIncludedWorkflowEditors.Select(x => x.CurrentTab).Union(new [] { currentTab });

        /// <summary>
        /// Forward runs without pausing, Next makes DebugStep pause at the next non-user step, and
        /// Break keeps the engine thread waiting.
        /// </summary>
        public DebugState DebugState { get; set; }

        public IBreakpointService BreakpointsService { get; }

        internal DebugExecutionListener(WorkflowCompilationResult compiled,
                                        FlowDebuggerDockable debuggerDockable,
                                        DebuggerControl debuggerControl,
                                        Action<IEnumerable<DeliverableWorkflowExecution>, AdminSession> onSpawned,
                                        WorkflowModelControl editor,
                                        UserWorkflowExecution execution,
                                        FlowCanvasDockable tab,
                                        DebugSession debugSession,
                                        bool isSubworkflow,
                                        DebugExecutionHandlers handlers,
                                        AdminSession adminSession)
        {
            this.compiled = compiled;
            this.DebuggerDockable = debuggerDockable;
            this.onSpawned = onSpawned;
            this.Execution = execution;
            this.currentEditor = editor;
            this.currentTab = tab;
            this.debugSession = debugSession;
            this.isSubworkflow = isSubworkflow;
            this.DebuggerControl = debuggerControl;
            
            this.ListenerGuid = Guid.NewGuid();
            this.executionHandlers = handlers;
            this.adminSession = adminSession;
            // Tester controls built with executionHandlers start subworkflows through this
            // listener's execution.
            executionHandlers.RunSubworkflow = async (task, errand) =>
            {
                return await RunSubworkflow(task, errand);
            };

            // Both handlers ignore messages whose canvas key differs from this listener's tab.
            this.Subscribe<PubSubTestBenchNextInvoked>(this, NextButtonInvoked);
            this.Subscribe<PubSubTestBenchForwardInvoked>(this, ForwardButtonInvoked);

            // Starting in Forward means execution pauses only at breakpoints until Next is
            // pressed.
            this.DebugState = DebugState.Forward;

            this.BreakpointsService = BreakpointService.Instance;
        }

        private async Task<bool> RunSubworkflow(SubTask subTask, CheckListSubTaskErrand selectedErrand)
        {
            // One subworkflow per session, except that a subworkflow listener may start a nested
            // one.
            if (debugSession.HasRunningSubworkflow && !isSubworkflow)
            {
                MessageBox.Show(
                    "Another subworkflow is already running. Please finish it before running another one.",
                    "Subworkflow already running", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // First throws if no embedded workflow has the subtask's version.
            var subWorkflow =
                compiled.Workflow.EmbeddedWorkflows.First(x => x.Version == subTask.WorkflowVersion);
            var creator = Execution.ChildContextCreator;
            // The trinket space is built for the last entered step, so the subworkflow starts with
            // the parent's data at that point.
            var trinketSpace = Execution.CreateTrinketSpaceForStep(Execution.State, Execution.ExecutionContext,
                Execution.State.LastStepInstance.Step);
            var checkListSubTask = subTask as CheckListSubTask;
            // Checklist subtasks start for the chosen errand; any other subtask starts a fresh
            // run.
            var subExecution = checkListSubTask != null
                ? checkListSubTask.StartCheckItem(new DebugWorkflowSupplier(subWorkflow), creator, trinketSpace, selectedErrand)
                : subTask.StartNew(new DebugWorkflowSupplier(subWorkflow), creator, trinketSpace);

            // Finds the canvas SubworkflowItem configured with the same identifier as the subtask
            // version; its Value goes to the child listener.
            var subworkflowItem = compiled.SubResultsMapping.First(x =>
                x.Key is SubworkflowItem item &&
                item.Configuration.SubworkflowIdentifier == subTask.WorkflowVersion);
            await this.currentEditor.OpenSubworkflowEditor((SubworkflowItem)subworkflowItem.Key);

            // The editor just opened becomes the child's editor and is pushed so
            // OnSubworkflowFinished can pop it.
            var newTopMost = currentEditor.GetFrontTopMostEditor();
            this.subworkflow = debugSession.GenerateSubworkflowListener(subExecution, this, "Subworkflow", newTopMost,
                subworkflowItem.Value, adminSession);
            // Wired before the run starts, so a subworkflow that finishes immediately still
            // reaches the parent.
            subworkflow.SubworkflowFinished = OnSubworkflowFinished;
            DebuggerDockable.AddTab(subworkflow);
            stackedSubworkflowEditors.Push(newTopMost);
            // The engine runs off the UI thread with the child as its callback target; this method
            // resumes once that MoveForward call returns.
            await Task.Run(() => subExecution.MoveForward(this.subworkflow));
            return true;
        }

        /// <summary>
        /// Undoes RunSubworkflow in reverse: clears the highlight, swaps tabs back, drops the child
        /// and closes and pops its editor.
        /// </summary>
        private void OnSubworkflowFinished()
        {
            ResetCurrentHighlightedItem();
            this.DebuggerDockable.RemoveTab(subworkflow);
            this.DebuggerDockable.ShowTab(this);
            this.subworkflow = null;
            currentEditor.CloseSubworkflowEditor(true);
            stackedSubworkflowEditors.Pop();
            StopProgress();
        }

        public void OnBacktrack(IEnumerable<WorkflowStepInstance> stepInstances)
        {
        }

        public void OnEnteredStep(WorkflowStepInstance stepInstance, ITrinketSpace trinketSpace)
        {
            if(this.terminated)
                return;

            // Steps without a canvas item get no highlight, no pause and no control.
            var item = compiled.GetReverseSourceMappingOrNull(stepInstance.Step);
            if (item == null)
                return;

            // The highlight comes first so a pause shows the current item; DebugStep may block
            // this engine thread until Next or Forward arrives.
            HighlightItem(item);
            DebugStep(item, trinketSpace);

            switch (stepInstance)
            {
                case PinnedStepInstance data:
                    PinnedStepEntered(data, trinketSpace, item);
                    break;
                case UserStepInstance data:
                    UserStepEntered(data, trinketSpace, item);
                    break;
                case JoinStepInstance _:
                    JoinStepEntered(trinketSpace);
                    break;
                case CheckpointStepInstance data:
                    CheckpointStepEntered(data);
                    break;
                case PopStepInstance _:
                    PopEditor();
                    break;
                case HandoverStepInstance data:
                    HandoverStepEntered(data, trinketSpace);
                    break;
                case MachineStepInstance _:
                    MachineStepInstanceEntered(trinketSpace);
                    break;
                case EndStepInstance _:
                    // The end step is shown without controls; the wrap-up happens in OnFinished.
                    RefreshDebugControlWithStepNoUserAction(item, trinketSpace);
                    // Will be taken care of in OnFinished
                    break;
            }
        }

        private void MachineStepInstanceEntered(ITrinketSpace trinketSpace)
        {
            // A machine step needs no user input, so progress is shown while its treasures are
            // uploaded.
            this.StartProgress();
            UploadTreasures(trinketSpace);
        }

        private void HandoverStepEntered(HandoverStepInstance stepInstance, ITrinketSpace trinketSpace)
        {
            UploadTreasures(trinketSpace);
            
            // If the handover has no following step or goes straight to an EndStep, only progress
            // stops; otherwise the tab closes when the run finishes.
            var firstStep = stepInstance.Step.ConnectedSteps.FirstOrDefault();
            if (firstStep == null || firstStep is EndStep)
                StopProgress();
            else
                this.closeTabAfterFinish = true;
        }

        private void UploadTreasures(ITrinketSpace trinketSpace)
        {
            // Collects every treasure from every trinket and uploads each by identity into the
            // session's vault.
            var treasures = trinketSpace.AsTrinketEnumerable().SelectMany(t => t.FindTreasures());
            var vault = debugSession.Vault;
            foreach (var treasure in treasures)
                debugSession.RuntimeSession.UploadTreasureAndUpdateVault(treasure.Identity, null, vault);
        }

        private void PinnedStepEntered(PinnedStepInstance instance, ITrinketSpace trinketSpace, ImageItem item)
        {
            // Invoke on an editor with no handle, or one already disposed, would throw, so the
            // step is skipped.
            if (this.currentEditor == null || !this.currentEditor.IsHandleCreated || this.currentEditor.IsDisposed)
                return;

            try
            {
                // The control is built and bound on the UI thread; Invoke blocks the engine thread
                // until this is done and rethrows exceptions from the delegate here.
                this.currentEditor.Invoke(new Action(() =>
                {
                    var control = new PinnedStepTesterControl(executionHandlers, item.ParentSwimlane).Bind(instance, item.TextLabelItemText);
                    control.PinnedStepClicked += PinnedStepClicked;
                     
                    var image = (Bitmap) item.Image.GetImageWithSpecifiedSize(this.DebuggerControl.WantedIconSize.Width);
                    this.DebuggerControl.SetStep(control, image, item?.TextLabelItemText);
                }));
            }
            catch (BinderNotFoundException ex)
            {
                MessageBox.Show("Binding method not found for " + ex.Item.GetType().Name + ". \r\nDebugger will now close.",
                    "Binding error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.currentEditor.Invoke(new Action(() =>
                {
                    debugSession.StopAll(false);
                }));
            }
        }

        private void PinnedStepClicked(object sender, EventArgs eventArgs)
        {
            if (!(sender is PinnedStepTesterControl asControl))
                return;

            // Lets DebuggerControl expand or collapse the clicked pinned step tester.
            DebuggerControl.PinnedStepToggle(asControl);
        }

        private void UserStepEntered(UserStepInstance stepInstance, ITrinketSpace trinketSpace, ImageItem item)
        {
            if (this.currentEditor == null || !this.currentEditor.IsHandleCreated || this.currentEditor.IsDisposed)
                return;
            try
            {
                this.currentEditor.Invoke(new Action(() =>
                {
                    var control = new UserStepTesterControl(executionHandlers).Bind(stepInstance);
                    // Done from the user step control resumes the engine through
                    // OnMoveForwardRequest.
                    control.Done += OnMoveForwardRequest;
                    var image = (Bitmap)item?.Image.GetImageWithSpecifiedSize(DebuggerControl.WantedIconSize.Width);
                    DebuggerControl.SetStep(control, image, item?.TextLabelItemText);
                    DebuggerControl.SetTrinkets(trinketSpace, this.CommonTrinkets);
                    StopProgress();
                    // Resets to Forward once a user step is reached, so a pending Next does not
                    // carry over.
                    this.DebugState = DebugState.Forward;
                }));
            }
            catch (BinderNotFoundException ex)
            {
                MessageBox.Show("Binding method not found for " + ex.Item.GetType().Name + ". \r\nDebugger will now close.",
                    "Binding error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.currentEditor.Invoke(new Action(() =>
                {
                    debugSession.StopAll(false);
                }));
            }
        }

        private void JoinStepEntered(ITrinketSpace trinketSpace)
        {
            // Holds are refreshed before the waiting control is built; its MoveForward event
            // resumes the engine.
            this.debugSession.UpdateHolds();
            var control = new HoldingTesterControl();
            control.MoveForward += OnMoveForwardRequest;

            if (this.DebuggerControl == null || !this.DebuggerControl.IsHandleCreated ||
                this.DebuggerControl.IsDisposed)
                return;

            this.DebuggerControl.Invoke(new Action(() =>
            {
                this.DebuggerControl.SetStep(control);
                this.DebuggerControl.SetTrinkets(trinketSpace, this.CommonTrinkets);
                StopProgress();
            }));
        }

        private static void CheckpointStepEntered(CheckpointStepInstance stepInstance)
        {
            // Shown on a pool thread, so the engine thread continues while the message box is
            // open.
            Task.Run(() => MessageBox.Show(stepInstance.Text, stepInstance.Title ,MessageBoxButtons.OK, MessageBoxIcon.Information));
        }

        /// <summary>
        /// An async void event handler, so every exception is caught here and shown instead of
        /// escaping.
        /// </summary>
        private async void OnMoveForwardRequest(object sender, EventArgs args)
        {
            try
            {
                this.StartProgress();
                var finished = await Task.Run(() => Execution.MoveForward(this));
                // MoveForward returns a result whose failure carries a DisplayText for the user.
                if (finished.IsFailure)
                {
                    MessageBox.Show(finished.Failure.DisplayText, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            finally
            {
                // Stops progress whether the run paused, failed or threw.
                this.StopProgress();
            }
        }

        public void OnExitedStep(WorkflowStepInstance stepInstance)
        {
        }

        public void OnFinished(RecordTrinket resultOrNull, LinkedWorkflowTransition nextWorkflowOrNull, HandoverStepInstance handoverIdentity)
        {
            if(this.terminated)
                return;

            if (this.currentEditor == null || !this.currentEditor.IsHandleCreated || this.currentEditor.IsDisposed)
                return;

            this.currentEditor.Invoke(new Action(() =>
            {
                // A subworkflow listener hands back to its parent; a top-level listener stops its
                // session entry by DebuggerControl's identity and marks the step finished.
                if (this.isSubworkflow)
                {
                    this.SubworkflowFinished.Invoke();
                }
                else
                {
                    this.debugSession.Stop(this.DebuggerControl.Identity, false);
                    this.DebuggerControl.SetStepFinished();
                    
                    StopProgress();
                }

                if (this.closeTabAfterFinish)
                {
                    this.DebuggerDockable.RemoveTab(this);
                }
            }));
        }
        
        public void OnSpawned(DeliverableWorkflowExecution execution, bool alreadyStarted)
        {
            // Executions that are already started are ignored; the rest go to onSpawned as a
            // one-element sequence on the UI thread.
            if(this.terminated || alreadyStarted)
                return;

            if (this.currentEditor == null || !this.currentEditor.IsHandleCreated || this.currentEditor.IsDisposed)
                return;
            
            this.currentEditor.Invoke(new Action(() =>
            {
                this.onSpawned(Yield(execution), this.adminSession);
            }));
        }

        private void PopEditor()
        {
            if (!this.stackedIncludedWorkflowEditors.Any())
                return;

            // Clears the highlight in the editor being left before switching currentEditor.
            ResetCurrentHighlightedItem();
            var next = stackedIncludedWorkflowEditors.Pop();
            this.currentEditor = next.ModelControl;
            this.currentTab = next.CurrentTab;

            // State is restored even when no message can be sent because the tab has no handle.
            if (this.currentEditor == null || this.currentTab == null || !this.currentTab.IsHandleCreated)
                return;

            this.currentTab.Invoke(new MethodInvoker(() =>
            {
                // Tells the test bench that debugging has moved to the restored canvas.
                this.Publish(new PubSubTestBenchSwitchDebugToAnotherCanvas(currentTab.Key));
                this.currentTab.BringToFront();
            }));
        }

        private void HighlightItem(BoundedItem item)
        {
            if(this.currentEditor == null || this.currentTab == null || !this.currentEditor.IsHandleCreated)
                return;

            this.currentEditor.Invoke(new Action(() =>
            {
                ResetCurrentHighlightedItem();
                // Looks the item up by identity on the live canvas; anything other than an
                // ImageItem is left unhighlighted.
                if (!(this.currentEditor.ObjectCanvas.Items.GetBoundedItemByIdentity(item.Identity) is ImageItem imageItem))
                    return;

                this.currentTab.BringToFront();
                // The original back color is kept so ResetCurrentHighlightedItem can restore it.
                imageItem.NoHighlightedBackColor = imageItem.ItemBackColor;
                imageItem.ItemBackColor = Color.Yellow;
                imageItem.IsHighlighted = true;
                this.currentEditor.ObjectCanvas.CenterOnItem(item);
                // Invalidate plus Update repaints at once instead of waiting for the message loop.
                this.currentEditor.ObjectCanvas.Invalidate();
                this.currentEditor.ObjectCanvas.Update();
            }));
        }

        private void ResetCurrentHighlightedItem()
        {
            if(this.currentEditor == null || this.currentEditor.IsDisposed)
                return;

            if (this.currentEditor.IsHandleCreated)
            {
                this.currentEditor.Invoke(new Action(() =>
                {
                    // HighlightItem always resets first, so at most one highlighted item is
                    // expected here.
                    if (!(this.currentEditor.ObjectCanvas.Items.OfType<ImageItem>().FirstOrDefault(i => i.IsHighlighted) is ImageItem
                        imageItem))
                        return;

                    imageItem.ItemBackColor = imageItem.NoHighlightedBackColor;
                    imageItem.IsHighlighted = false;
                    this.currentEditor.ObjectCanvas.Invalidate();
                    this.currentEditor.ObjectCanvas.Update();
                }));
            }
        }

        public void ExitDebugger()
        {
            // Unwinds every stacked editor, then exits the child recursively and closes its
            // editor.
            while (this.stackedIncludedWorkflowEditors.Any())
                PopEditor();
            
            this.subworkflow?.ExitDebugger();
            if (this.subworkflow != null)
            {
                this.currentEditor.CloseSubworkflowEditor(true);
                this.stackedSubworkflowEditors.Pop();
                this.subworkflow = null;
            }

            // Only a top-level listener clears its highlight at this point.
            if (!this.isSubworkflow)
                ResetCurrentHighlightedItem();

            this.terminated = true;
            this.DebuggerControl.SetStepFinished();

            this.StopProgress();
        }

        private void StartProgress()
        {
            // Already on the UI thread: call directly; otherwise marshal through the editor unless
            // it is disposed.
            if (!this.currentEditor.InvokeRequired)
            {
                debugSession.DebuggerDockable.StartProgress();
                return;
            }

            if (!this.currentEditor.IsDisposed)
                this.currentEditor.Invoke((Action)(() => debugSession.DebuggerDockable.StartProgress()));
        }

        private void StopProgress()
        {
            // Same thread handling as StartProgress.
            if (!this.currentEditor.InvokeRequired)
            {
                debugSession.DebuggerDockable.StopProgress();
                return;
            }

            if (!this.currentEditor.IsDisposed)
                this.currentEditor.Invoke((Action) (() => debugSession.DebuggerDockable.StopProgress()));
        }

        private void NextButtonInvoked(PubSubTestBenchNextInvoked nextInvoked)
        {
            if (this.currentTab.Key != nextInvoked.FlowCanvasKey)
                return;
            
            // Pauses at the next non-user step; DebugStep then turns Next into Break.
            this.DebugState = DebugState.Next;
        }

        private void ForwardButtonInvoked(PubSubTestBenchForwardInvoked forwardInvoked)
        {
            if (this.currentTab.Key != forwardInvoked.FlowCanvasKey)
                return;

            // Releases a pause and runs on until the next breakpoint.
            this.DebugState = DebugState.Forward;
        }

        private void DebugStep(ImageItem item, ITrinketSpace trinketSpace)
        {
            // User tasks return before the breakpoint check, so they never enter Break here; they
            // wait for input through their control.
            var isUserTask = item is UserTaskItem;

            this.PublishAsync(new PubSubTestBenchStepEntered(this.currentTab.Key, isUserTask));

            if (isUserTask)
                return;

            // A breakpoint on this item in the current editor, or a pending Next, turns into
            // Break. So pressing Next while paused lets the loop exit, and the next non-user step
            // pauses again.
            if (this.BreakpointsService.ContainsBreakpoint(item, this.currentEditor) || this.DebugState == DebugState.Next)
                this.DebugState = DebugState.Break;

            if (this.DebugState != DebugState.Break) 
                return;

            this.RefreshDebugControlWithStepNoUserAction(item, trinketSpace);
            // Busy-waits on the engine thread, checking every 10 ms, until a Next or Forward
            // message on another thread changes DebugState.
            while (this.DebugState == DebugState.Break)
            {
                Thread.Sleep(10);
            }
            StartProgress();
        }

        private void RefreshDebugControlWithStepNoUserAction(ImageItem item, ITrinketSpace trinketSpace)
        {
            // Shows the step image, label and trinkets without any action control, then stops
            // progress.
            if (this.currentEditor == null || this.DebuggerControl == null ||
                !this.currentEditor.IsHandleCreated)
                return;
            
            this.currentEditor.Invoke(new Action(() =>
            {
                var image = (Bitmap) item.Image.GetImageWithSpecifiedSize(this.DebuggerControl.WantedIconSize.Width);
                this.DebuggerControl.SetStepNoUserAction(image, item.TextLabelItemText);
                this.DebuggerControl.SetTrinkets(trinketSpace, this.CommonTrinkets);
                StopProgress();
            }));
        }
    }
}
