/*
 * Runs a three-step workflow against an in-process FlowServerRepository whose "Mailer" connector
 * is a delegate: a user step asks for a recipient, a connector step sends to it and an end step
 * returns the connector's result. Recorder collects the entered steps and the final result. Each
 * test moves the run with MoveForward, and the happy path feeds input through
 * UserStepTesterControl. The second test swaps the connector name and delegate between moves and
 * expects each swap to take effect on the next move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Designer.DebugClient.UI.Controls;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Flow.Engine.Text;
using Xunit;

namespace ElbeRix.Flow.Designer.DebugClient.Tests
{
    public class WorkflowRunTests
    {
        /// <summary>
        /// Only entered steps and the finish call are recorded; backtrack, exit and spawn notices
        /// are ignored. ScriptStepRunTests reuses this class.
        /// </summary>
        internal class Recorder : IUserWorkflowExecutionListener
        {
            public List<WorkflowStepInstance> Entered { get; } = new List<WorkflowStepInstance>();
            public RecordTrinket Result { get; private set; }
            public bool Finished { get; private set; }

            public void OnBacktrack(IEnumerable<WorkflowStepInstance> stepInstances) { }
            public void OnEnteredStep(WorkflowStepInstance stepInstance, ITrinketSpace trinketSpace) => Entered.Add(stepInstance);
            public void OnExitedStep(WorkflowStepInstance stepInstance) { }
            public void OnSpawned(DeliverableWorkflowExecution execution, bool alreadyStarted) { }

            /// <summary>
            /// Finished stays true once set; Result is null when the run ends with no result
            /// record.
            /// </summary>
            public void OnFinished(RecordTrinket resultOrNull, LinkedWorkflowTransition nextWorkflowOrNull, HandoverStepInstance handoverIdentity)
            {
                Finished = true;
                Result = resultOrNull;
            }
        }

        private readonly FlowServerRepository server = new FlowServerRepository();
        private readonly Workflow workflow = new Workflow(Guid.NewGuid(), Guid.NewGuid());
        private readonly ConnectorTaskCollection tasks = new ConnectorTaskCollection();
        private readonly Recorder listener = new Recorder();
        private readonly UserWorkflowExecution execution;

        /// <summary>
        /// start → user step (asks for the recipient) → connector step (sends to it) → end
        /// (returns the connector's result), run as the designer's debugger starts a subworkflow.
        /// </summary>
        public WorkflowRunTests()
        {
            // The fake connector echoes the To argument back as SentTo, so the end result shows
            // what the connector step received.
            server.ConnectorInstances["Mailer"] = (task, args, treasurer) => new TrinketDictionary { ["SentTo"] = args.Read("To") };
            // The task ties step name "send" to connector instance "Mailer" and stores the reply
            // in the variable "Result", which the end step then returns.
            tasks.ConnectorTasks["send"] = new ConnectorTask("send", null, "Mailer", "Result", Guid.NewGuid());

            var end = new EndStep(workflow, new[] { "Result" }, Guid.Empty, Guid.Empty, VariableMappingCollection.Empty());
            // The To parameter is the template "{Recipient}", filled from the user step's input of
            // that name.
            var send = new MachineStep(workflow, Guid.NewGuid(), Guid.NewGuid(), new List<Guid>(), "send", "Mailer", LocalizedTemplateString.Empty,
                new[] { new TaskParameterTemplate("To", new TemplateString("{Recipient}")) }, true, "Result", null, Enumerable.Empty<DataNode>());
            send.Connect(end);
            // The prompt is only given in "de", matching the language handed to the
            // DebugContextCreator, and {Subject} comes from the start arguments.
            var ask = new UserStep(workflow, Guid.NewGuid(), Enumerable.Empty<DataNode>(), false, false, 0, TemplateString.Empty, false, false, null,
                new InteractionItemTemplate[]
                {
                    new TextInputItemTemplate("Recipient", false, false, false, false, true, false,
                        LocalizedTemplateString.FromTemplateString("de", new TemplateString("Empfänger für {Subject}")), LocalizedTemplateString.Empty,
                        null, ReloadMergeStrategy.DiscardChanges)
                });
            ask.Connect(send, LocalizedTemplateString.Empty, null, true, false);
            workflow.AddEntryPoint(new UserEntryPoint(workflow)).Connect(ask);

            var admin = new AdminSession(new FlowSession(new FlowServerContact("test", server), "tester"));
            var creator = new DebugContextCreator(admin.WorkflowAdminSession, "de", workflow, tasks, new InMemoryTreasurer(), null, null);
            // Started as a subtask of a VerbSubTask, with Subject "Invoice" as its starting
            // variable.
            execution = new VerbSubTask { WorkflowVersion = workflow.Version }
                .StartNew(new DebugWorkflowSupplier(workflow), creator, new TrinketDictionary { ["Subject"] = new StringTrinket("Invoice") });
        }

        [Fact]
        public void RunStopsAtTheUserStepAndDoneRunsTheConnectorStepToTheEnd()
        {
            // The first move stops at the user step, the only step entered so far.
            Assert.True(execution.MoveForward(listener).IsSuccess);
            var userStep = Assert.IsType<UserStepInstance>(listener.Entered.Single());
            Assert.Equal("Empfänger für Invoice", ((TextInputItem)userStep.Items.Single()).Prompt);

            // The tester control takes the input; Done moves the run on, as the designer's listener does.
            ExecutionResult moved = null;
            var control = new UserStepTesterControl(new DebugExecutionHandlers()).Bind(userStep);
            control.Done += (s, e) => moved = execution.MoveForward(listener);
            var panel = control.Controls.OfType<FlowLayoutPanel>().Single();
            panel.Controls.OfType<TextInputTesterControl>().Single().Controls.OfType<TextBox>().Single().Text = " a@b.c ";
            TesterControlTests.Click(control.Controls.OfType<Button>().Single());

            Assert.True(moved.IsSuccess);
            Assert.Equal(new[] { typeof(UserStepInstance), typeof(MachineStepInstance), typeof(EndStepInstance) }, listener.Entered.Select(i => i.GetType()));
            Assert.True(listener.Finished);
            // Result is the end step's record; its "Result" entry is the record the connector
            // returned, holding SentTo.
            Assert.Equal("a@b.c", ((RecordTrinket)listener.Result["Result"])["SentTo"].ToString());
            Assert.Equal("a@b.c", execution.State.Trinkets.Read("Recipient").ToString());

            // The stored state is that of the ended run.
            var storage = execution.ExecutionContext.StateStorage;
            var stored = storage.StateStorage.ReadOrNull(storage.StateEntryKey);
            // The stored state text must show the finished run and contain the recipient.
            Assert.Contains("\"Finished\":true", stored);
            Assert.Contains("a@b.c", stored);
        }

        [Fact]
        public void AFailingStepIsReportedAndRunAgainByTheNextMove()
        {
            // Moves to the user step; the input is then set on the item directly, not through the
            // tester control.
            execution.MoveForward(listener);
            ((TextInputItem)((UserStepInstance)listener.Entered.Single()).Items.Single()).Value = "a@b.c";

            // The server knows no connector "Fax": the step fails, the run stays at it.
            tasks.ConnectorTasks["send"].ConnectorInstanceName = "Fax";
            // The creator holds this same tasks collection, so renaming the instance to "Fax"
            // changes what this move looks up.
            var failed = execution.MoveForward(listener);
            Assert.True(failed.IsFailure);
            Assert.IsType<MachineStep>(failed.Failure.Step);
            Assert.Contains("Fax", failed.Failure.DisplayText);
            Assert.False(listener.Finished);
            // The failed step stays the run's last step instance, so the next MoveForward tries it
            // again.
            Assert.IsType<MachineStepInstance>(execution.State.LastStepInstance);

            // A connector that throws while it runs fails the same way.
            tasks.ConnectorTasks["send"].ConnectorInstanceName = "Mailer";
            server.ConnectorInstances["Mailer"] = (task, args, treasurer) => throw new TimeoutException("SMTP server did not answer");
            Assert.Contains("SMTP server did not answer", execution.MoveForward(listener).Failure.DisplayText);

            server.ConnectorInstances["Mailer"] = (task, args, treasurer) => new TrinketDictionary { ["SentTo"] = args.Read("To") };
            Assert.True(execution.MoveForward(listener).IsSuccess);
            Assert.True(listener.Finished);
            // Across two failed moves and one success, the connector step shows up in Entered just
            // once.
            Assert.Single(listener.Entered.OfType<MachineStepInstance>());
        }
    }
}
