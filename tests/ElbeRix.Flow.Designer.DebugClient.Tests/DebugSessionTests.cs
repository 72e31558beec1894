/*
 * Runs debug sessions of a workflow against an in-memory FlowServerRepository. Each test instance
 * builds a server whose Mailer connector records its calls, plus a task table with one send step.
 * StartDebugRun wraps these in a FlowSession, an AdminSession and a DebugContextCreator, and
 * RunConnectorStep executes a step through the resulting context. The tests check the session data
 * the context carries, server calls from runs and sub-runs, the mapping of package connector
 * names, the failures that reach the caller, and which workflow versions are supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.DebugClient;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework;
using Xunit;

namespace ElbeRix.Flow.Designer.DebugClient.Tests
{
    public class DebugSessionTests
    {
        /// <summary>
        /// A provider with no connectors of its own. Only the package connector list can be set,
        /// and the mapping test uses it.
        /// </summary>
        private class PackageConnectors : IConnectorProvider
        {
            public IEnumerable<SharedApplicationPackageDesignerConnector> ApplicationPackageConnectorConfigurations { get; set; }
                = Enumerable.Empty<SharedApplicationPackageDesignerConnector>();

            public IEnumerable<SharedDesignerConnector> Configurations => Enumerable.Empty<SharedDesignerConnector>();

            public IEnumerable<string> InstanceNames => Enumerable.Empty<string>();

            public System.Threading.Tasks.Task<string[]> GetMissingConnectorsAsync() => System.Threading.Tasks.Task.FromResult(new string[0]);

            public void ReloadConnectors(bool silent, bool checkLicense)
            {
            }

            public void ReloadCustomProperties(bool silent)
            {
            }

            public ElbeRix.Flow.Connector.IFlowConnector GetConnectorByInstanceNameOrNull(string connectorInstanceName) => null;

            public ElbeRix.Flow.Connector.IFlowConnector GetConnectorByInstanceName(string connectorInstanceName) => throw new KeyNotFoundException(connectorInstanceName);

            public string GetConnectorSpeciesByInstanceName(string connectorInstanceName) => throw new KeyNotFoundException(connectorInstanceName);

            public ElbeRix.Flow.Connector.UI.IFlowConnectorUI GetConnectorUIByInstanceNameOrNull(string connectorInstanceName) => null;

            public ElbeRix.Flow.Connector.IFlowConnector GetConnectorByIdOrNull(Guid connectorId) => null;
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so the server, the tasks and the recorded
        /// calls start fresh every time.
        /// </summary>
        private readonly FlowServerRepository server = new FlowServerRepository();
        private readonly Workflow workflow = new Workflow(Guid.NewGuid(), Guid.NewGuid());
        private readonly ConnectorTaskCollection tasks = new ConnectorTaskCollection();
        private readonly PackageConnectors connectors = new PackageConnectors();
        private readonly List<string> calls = new List<string>();

        public DebugSessionTests()
        {
            // The server's "Mailer" connector echoes the recipient and counts the call.
            server.ConnectorInstances["Mailer"] = (task, args, treasurer) =>
            {
                // Records the instance name the server was actually called with, which the mapping
                // test compares.
                calls.Add(task.ConnectorInstanceName);
                // Count is the number of calls made so far, so the second call in a test returns
                // 2.
                return new TrinketDictionary { ["SentTo"] = args.Read("To"), ["Count"] = new NumericTrinket(calls.Count) };
            };
            // The send step is registered for the Mailer instance; tests change its
            // ConnectorInstanceName to steer the call.
            tasks.ConnectorTasks["send"] = new ConnectorTask("send", null, "Mailer", "Result", Guid.NewGuid());
        }

        private IExecutionContext StartDebugRun(Workflow suppliedWorkflow = null)
        {
            // The login and the Dispatcher role set here reappear in the context's session.
            var flowSession = new FlowSession(new FlowServerContact("test", server), "tester");
            flowSession.AllUserRoles.Add("Dispatcher");
            var admin = new AdminSession(flowSession);
            // de is the language code the context reports, and the treasurer is in-memory.
            var creator = new DebugContextCreator(admin.WorkflowAdminSession, "de", workflow, tasks, new InMemoryTreasurer(), null, connectors);
            // The supplier holds the workflow to debug: the test's own, unless another is passed.
            return creator.CreateExecutionContext(workflow.Version, creator.CreateUniqueExecutionIdentity(), null,
                new DebugWorkflowSupplier(suppliedWorkflow ?? workflow));
        }

        private Task<IEnumerable<NamedTrinket>> RunConnectorStep(IExecutionContext context, string taskId)
        {
            var arguments = new TrinketDictionary { ["To"] = new StringTrinket("a@b.c") };
            // Every call passes the same recipient in To, and Mailer echoes it back as SentTo.
            return context.ExecuteConnectorTaskAsync(workflow.Identity, workflow.Version, taskId, "Mailer", arguments, CancellationToken.None);
        }

        [Fact]
        public async Task DebugRunHasTheDesignersSessionAndRunsConnectorStepsOnTheServer()
        {
            var context = StartDebugRun();

            Assert.Equal("tester", context.SessionContext.UserIdentity.Login);
            Assert.Equal("de", context.SessionContext.LanguageCode);
            Assert.Equal(new[] { "Dispatcher" }, context.SessionContext.UserRoles);
            Assert.True(context.IsDebugging);
            Assert.Equal("tester", context.CommonTrinkets.Read(CommonTrinkets.CurrentUser).ToString());
            Assert.Same(workflow, context.WorkflowSupplier.SupplyWorkflow(workflow.Version));

            var results = (await RunConnectorStep(context, "send")).ToDictionary(t => t.Name, t => t.Trinket);
            Assert.Equal("a@b.c", results["SentTo"].ToString());

            // A sub-run made from the debug context runs its connector steps the same way.
            var child = context.CreateExecutionContext(workflow.Version, Guid.NewGuid(), null, context.WorkflowSupplier);
            Assert.Same(context, child.ParentContextOrNull);
            var second = (await RunConnectorStep(child, "send")).ToDictionary(t => t.Name, t => t.Trinket);
            // The parent run made the first call, so the child's call is the second and Count is
            // 2.
            Assert.Equal(2m, ((NumericTrinket)second["Count"]).Value);
        }

        [Fact]
        public async Task PackageConnectorNamesAreMappedBackToTheServersName()
        {
            // The task uses the package name PackageMailer, and the package configuration maps
            // that to the server's Mailer. The server therefore sees Mailer, and the task's name
            // is rewritten to it.
            tasks.ConnectorTasks["send"].ConnectorInstanceName = "PackageMailer";
            connectors.ApplicationPackageConnectorConfigurations = new[]
            {
                new SharedApplicationPackageDesignerConnector { Name = "Mailer", NewConnectorName = "PackageMailer" }
            };

            await RunConnectorStep(StartDebugRun(), "send");

            Assert.Equal(new[] { "Mailer" }, calls);
            Assert.Equal("Mailer", tasks.ConnectorTasks["send"].ConnectorInstanceName);
        }

        [Fact]
        public async Task StepsThatCannotRunFail()
        {
            var context = StartDebugRun();

            // A connector step whose task the compiled workflow does not hold.
            await Assert.ThrowsAsync<KeyNotFoundException>(() => RunConnectorStep(context, "unknown"));

            // A connector the server does not know.
            tasks.ConnectorTasks["send"].ConnectorInstanceName = "Fax";
            // A connector name the server does not hold gives InvalidOperationException, while an
            // unknown task id gave KeyNotFoundException.
            await Assert.ThrowsAsync<InvalidOperationException>(() => RunConnectorStep(context, "send"));

            // A connector that fails while it runs.
            tasks.ConnectorTasks["send"].ConnectorInstanceName = "Mailer";
            // Replacing the server's delegate makes the connector throw, and the exception reaches
            // the caller with its type and message unchanged.
            server.ConnectorInstances["Mailer"] = (task, args, treasurer) => throw new TimeoutException("SMTP server did not answer");
            var failure = await Assert.ThrowsAsync<TimeoutException>(() => RunConnectorStep(context, "send"));
            Assert.Equal("SMTP server did not answer", failure.Message);
        }

        [Fact]
        public void OnlyTheDebuggedWorkflowVersionIsSupplied()
        {
            var context = StartDebugRun();

            // Asking for any version other than the debugged one raises ProgrammerSanityException,
            // and the supplier lists no shared workflows.
            Assert.Throws<ProgrammerSanityException>(() => context.WorkflowSupplier.SupplyWorkflow(Guid.NewGuid()));
            Assert.Empty(context.WorkflowSupplier.SharedWorkflowHeaders);
        }
    }
}
