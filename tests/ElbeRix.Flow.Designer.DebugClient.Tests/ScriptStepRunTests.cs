/*
 * Runs small workflows with script, decision, assignment and assertion steps through
 * UserWorkflowExecution. Each run ends either in a user step whose rendered prompt shows the
 * computed value, or in a failure whose DisplayText names the step and the cause. Start wires the
 * entry point and debug context, and MoveForward runs steps until the next user step. Show binds
 * the entered UserStepInstance to a tester control whose Done moves the run on again.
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
using ElbeRix.Flow.Engine.Rule;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Text;
using Xunit;

namespace ElbeRix.Flow.Designer.DebugClient.Tests
{
    /// <summary>
    /// Test runs of workflows with script steps, started and moved forward as the designer's
    /// DebugSession does: a DebugContextCreator, a DebugWorkflowSupplier, a UserWorkflowExecution.
    /// </summary>
    public class ScriptStepRunTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test gets its own workflow, listener and
        /// end step.
        /// </summary>
        private readonly Workflow workflow = new Workflow(Guid.NewGuid(), Guid.NewGuid());
        private readonly WorkflowRunTests.Recorder listener = new WorkflowRunTests.Recorder();
        private readonly EndStep end;

        public ScriptStepRunTests()
        {
            // The end step lists no result variable names.
            end = new EndStep(workflow, new string[0], Guid.Empty, Guid.Empty, VariableMappingCollection.Empty());
        }

        private UserStep ShowingStep(string text)
        {
            // The single text input's prompt is the given template, localized as "en" to match the
            // language passed to the DebugContextCreator in Start; ShownText later reads it from
            // the control's label.
            var step = new UserStep(workflow, Guid.NewGuid(), Enumerable.Empty<DataNode>(), false, false, 0, TemplateString.Empty, false, false, null,
                new InteractionItemTemplate[]
                {
                    new TextInputItemTemplate("Remark", true, false, false, false, true, false,
                        LocalizedTemplateString.FromTemplateString("en", new TemplateString(text)), LocalizedTemplateString.Empty, null, ReloadMergeStrategy.DiscardChanges)
                });
            step.Connect(end, LocalizedTemplateString.Empty, null, true, false);
            return step;
        }

        private UserWorkflowExecution Start(WorkflowStep first, TrinketDictionary arguments = null)
        {
            workflow.AddEntryPoint(new UserEntryPoint(workflow)).Connect(first);
            var admin = new AdminSession(new FlowSession(new FlowServerContact("test", new FlowServerRepository()), "tester"));
            // "en" picks the prompt translation that ShowingStep supplies; the repository has no
            // connectors, and none of these workflows use one.
            var creator = new DebugContextCreator(admin.WorkflowAdminSession, "en", workflow, new ConnectorTaskCollection(), new InMemoryTreasurer(), null, null);
            return new UserWorkflowExecution(workflow.Version, creator, new DebugWorkflowSupplier(workflow), arguments);
        }

        /// <summary>
        /// The user step as the debugger shows it; Done moves the run on, as the designer's listener does.
        /// </summary>
        private UserStepTesterControl Show(UserWorkflowExecution execution)
        {
            // Single requires that exactly one user step has been entered so far in this test.
            var control = new UserStepTesterControl(new DebugExecutionHandlers()).Bind(listener.Entered.OfType<UserStepInstance>().Single());
            // Each Done click moves the run on and fails the test if that move does not succeed.
            control.Done += (s, e) => Assert.True(execution.MoveForward(listener).IsSuccess);
            return control;
        }

        private static string ShownText(UserStepTesterControl control) =>
            control.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Label>().Single().Text;

        [Fact]
        public void AScriptStepsResultIsShownByTheNextUserStepAndTheRunEnds()
        {
            var script = new ScriptStep(workflow, Guid.NewGuid(), "return 2 + 3", "total", 2, Enumerable.Empty<DataNode>());
            script.Connect(ShowingStep("{total}"));
            var execution = Start(script);

            // This one move runs the script, which stores 2 + 3 into "total", and stops at the
            // user step, so "{total}" renders as 5.
            Assert.True(execution.MoveForward(listener).IsSuccess);
            var control = Show(execution);
            Assert.Equal("5", ShownText(control));

            // Clicking the step's only button raises Done, which moves the run past the user step
            // to the end step.
            TesterControlTests.Click(control.Controls.OfType<Button>().Single());
            Assert.True(listener.Finished);
            Assert.IsType<EndStepInstance>(listener.Entered.Last());
        }

        [Fact]
        public void AScriptErrorStopsTheRunWithTheErrorAndWhereItHappened()
        {
            var script = new ScriptStep(workflow, Guid.NewGuid(), "let r = { a: 1 }\nreturn r.b", "total", 2, Enumerable.Empty<DataNode>()) { DesignerLabel = "Add up" };
            script.Connect(ShowingStep("{total}"));

            var failed = Start(script).MoveForward(listener);

            Assert.Same(script, failed.Failure.Step);
            Assert.Equal("Step 'Add up' failed: Unknown member 'b' (line 2, column 10)", failed.Failure.DisplayText);
            Assert.False(listener.Finished);
        }

        [Fact]
        public void ADecisionLeavesByTheFirstConnectionWhoseRuleHolds()
        {
            var decision = new DecisionStep(workflow, Guid.NewGuid(), Enumerable.Empty<DataNode>());
            // Rules are tried in the order added. With amount 120, "> 1000" fails and "> 100"
            // holds, so the second step is taken and renders 120 * 2 as 240, even though "> 10"
            // would also hold. When no rule holds, the fallback leads to the end step.
            decision.ConnectWithRules(new RuleSet("amount > 1000"), ShowingStep("Large"));
            decision.ConnectWithRules(new RuleSet("amount > 100"), ShowingStep("Twice: {amount * 2}"));
            decision.ConnectWithRules(new RuleSet("amount > 10"), ShowingStep("Small"));
            decision.ConnectFallback(end);
            var execution = Start(decision, new TrinketDictionary { ["amount"] = new NumericTrinket(120) });

            Assert.True(execution.MoveForward(listener).IsSuccess);

            Assert.Equal("Twice: 240", ShownText(Show(execution)));
        }

        [Fact]
        public void AssignmentsSeeTheOnesBeforeThemAndAFalseAssertionFailsTheRunWithItsMessage()
        {
            // The second assignment reads net from the first: gross 110 gives net 90, then label
            // "Net 90".
            var assignment = new AssignmentStep(workflow, new Assignment("net", "{gross - 20}"), new Assignment("label", "Net {net}"));
            var assertion = new AssertionStep(Guid.NewGuid(), LocalizedTemplateString.FromTemplateString("en", new TemplateString("{label} is too small")),
                new RuleSet("net > 100"), workflow, Enumerable.Empty<DataNode>()) { DesignerLabel = "Check" };
            assignment.Connect(assertion);
            assertion.Connect(ShowingStep("{net}"));
            var execution = Start(assignment, new TrinketDictionary { ["gross"] = new NumericTrinket(110) });

            var failed = execution.MoveForward(listener);

            // 90 is not above 100, so the assertion fails and renders its message with the label:
            // "Net 90 is too small".
            Assert.Equal("Step 'Check' failed: Net 90 is too small", failed.Failure.DisplayText);
            // The assignments' results stay in the run's state after the failure.
            Assert.Equal(90m, ((NumericTrinket)execution.State.Trinkets.Read("net")).Value);
        }
    }
}
