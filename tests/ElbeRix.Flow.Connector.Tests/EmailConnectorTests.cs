/*
 * Runs the email connector against SmtpPeer, a local SMTP listener, and checks the sent envelope,
 * subject and attachments, along with failures, configuration handling and template validation.
 * Each test builds a connector through Connector and parses the order task, whose To, Subject and
 * AttachmentScript fields are templates. It then resolves the task's parameter templates against
 * OrderValues with TaskInput.Resolve and runs the task through Run. Attachments arrive as a table
 * trinket with filename and data columns, whose data are stored in an InMemoryTreasurer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Diagnostic;
using Xunit;

namespace ElbeRix.Flow.Connector.Tests
{
    public class EmailConnectorTests
    {
        /// <summary>
        /// Starts from host, port and sender, then lets the extra entries overwrite or add keys;
        /// this is how a test replaces the port with whitespace.
        /// </summary>
        private static EmailConnector Connector(int port, IDictionary<string, string> extra = null)
        {
            var configuration = new Dictionary<string, string> { { "host", "127.0.0.1" }, { "port", port.ToString() }, { "from", "flow@example.com" } };
            foreach (var pair in extra ?? new Dictionary<string, string>())
                configuration[pair.Key] = pair.Value;
            var connector = new EmailConnector();
            connector.Initialize(configuration, new FlowConnectorPrivateStorage(connector), "mail", Guid.NewGuid());
            return connector;
        }

        private static IFlowConnectorTask OrderMailTask(EmailConnector connector) =>
            connector.ParseTask(TaskInput.ToElement(new EmailTaskConfig { To = "{recipient}", Subject = "Order {order}", Body = "See the files.", AttachmentScript = "{files}" }));

        /// <summary>
        /// Supplies the recipient, order 42 and a two-row file table. The local File helper writes
        /// the UTF-8 bytes through the treasurer and wraps the saved treasure as a binary stream
        /// trinket.
        /// </summary>
        private static TrinketDictionary OrderValues()
        {
            var treasurer = new InMemoryTreasurer();
            Trinket File(string name, string text)
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return BinaryStreamTrinket.FromTreasure(treasurer.SaveTreasure(s => s.Write(bytes, 0, bytes.Length)), treasurer);
            }
            var files = new TableTrinket(new MemoryTableTrinketDataProvider(
                new[] { RecordVariable.FileRecordFilenameMember, RecordVariable.FileRecordDataMember },
                new[]
                {
                    new[] { new StringTrinket("order.txt"), File("order.txt", "order 42") },
                    new[] { new StringTrinket("terms.txt"), File("terms.txt", "pay in 30 days") }
                }));
            return new TrinketDictionary
            {
                { "recipient", new StringTrinket("ann@example.com") },
                { "order", new NumericTrinket(42) },
                { "files", files }
            };
        }

        /// <summary>
        /// Execute receives null for three of its arguments, plus fresh in-memory storage and table
        /// factories.
        /// </summary>
        private static Trinket Run(IFlowConnectorTask task, IReadOnlyDictionary<string, Trinket> input) =>
            task.Execute(input, null, null, null, new InMemoryTreasurer(), null, new MemoryTableTrinketFactory(), new TimeMeasurement("test"));

        [Fact]
        public async Task SendsTheMessageWithItsAttachmentsToTheSmtpServer()
        {
            using (var peer = new SmtpPeer())
            {
                var task = OrderMailTask(Connector(peer.Port));

                Run(task, TaskInput.Resolve(task.GetParameterTemplates(WorkflowVariableCollection.Empty()), OrderValues()));

                // Waits at most 20 seconds for the peer to finish a DATA exchange. On a timeout
                // WhenAny returns the delay task, so the assertion fails instead of hanging.
                Assert.Same(peer.Data.Task, await Task.WhenAny(peer.Data.Task, Task.Delay(TimeSpan.FromSeconds(20))));
                var data = await peer.Data.Task;
                Assert.Equal("<flow@example.com>", peer.Sender);
                Assert.Equal(new[] { "<ann@example.com>" }, peer.Recipients);
                Assert.Contains("Subject: Order 42", data);
                Assert.Contains("order.txt", data);
                Assert.Contains("terms.txt", data);
                // Attachment bodies travel base64-encoded in the MIME data, so the text is
                // searched for in that form.
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("pay in 30 days")), data);
            }
        }

        [Fact]
        public void AFailedConnectionThrows()
        {
            // Port 0 asks the operating system for a free port. Stopping the listener then leaves
            // nothing listening on that port, so the connection is refused.
            var unused = new TcpListener(IPAddress.Loopback, 0);
            unused.Start();
            int port = ((IPEndPoint)unused.LocalEndpoint).Port;
            unused.Stop();
            var task = OrderMailTask(Connector(port));

            Assert.ThrowsAny<SmtpException>(() => Run(task, TaskInput.Resolve(task.GetParameterTemplates(WorkflowVariableCollection.Empty()), OrderValues())));
        }

        [Fact]
        public void AMissingParameterFailsBeforeAnythingIsSent()
        {
            using (var peer = new SmtpPeer())
            {
                var task = OrderMailTask(Connector(peer.Port));
                // Dropping the resolved subject parameter makes execution throw
                // KeyNotFoundException, and the peer must not have received any DATA.
                var input = TaskInput.Resolve(task.GetParameterTemplates(WorkflowVariableCollection.Empty()), OrderValues())
                    .Where(p => p.Key != "subject").ToDictionary(p => p.Key, p => p.Value);

                Assert.Throws<KeyNotFoundException>(() => Run(task, input));
                Assert.False(peer.Data.Task.IsCompleted);
            }
        }

        [Fact]
        public void ATaskWithoutRecipientOrSubjectIsRefused()
        {
            // The config has a recipient but no subject, and the test expects
            // NotSupportedException when the task runs with no inputs.
            var task = Connector(25).ParseTask(TaskInput.ToElement(new EmailTaskConfig { To = "ann@example.com" }));

            Assert.Throws<NotSupportedException>(() => Run(task, new Dictionary<string, Trinket>()));
        }

        [Fact]
        public void TheConfigurationDecidesPortAuthenticationAndExport()
        {
            // A whitespace port still yields 25. RequiresAuthentication is true when
            // authentication is YES with a user name but no password, and false once a password is
            // stored.
            var plain = Connector(25, new Dictionary<string, string> { { "port", " " } });
            var loginWithoutPassword = Connector(25, new Dictionary<string, string> { { "requiresAuthentication", "YES" }, { "userName", "flow" } });
            var loginStored = Connector(25, new Dictionary<string, string> { { "requiresAuthentication", "yes" }, { "userName", "flow" }, { "password", "secret" } });

            Assert.Equal(25, plain.EMailConnectorParameters.Port);
            Assert.False(plain.RequiresAuthentication);
            Assert.Null(plain.EMailConnectorParameters.Authentication);
            Assert.True(loginWithoutPassword.RequiresAuthentication);
            Assert.False(loginStored.RequiresAuthentication);
            // ConfigurationKeys keeps this order, the password key is an encoded string, the
            // authentication choice offers YES and NO, and JSON export drops the password.
            Assert.Equal(new[] { "host", "port", "from", "secureTransport", "requiresAuthentication", "userName", "password" },
                plain.ConfigurationKeys.Select(k => k.Key));
            Assert.Equal(ConnectorConfigurationKey.DataType.EncodedString, plain.ConfigurationKeys.Single(k => k.Key == "password").Type);
            Assert.Equal(new[] { "YES", "NO" }, plain.ConfigurationKeys.Single(k => k.Key == "requiresAuthentication").Values.Keys);
            Assert.False(plain.ConfigurationForJsonExport(new Dictionary<string, string> { { "host", "h" }, { "password", "p" } }).ContainsKey("password"));
        }

        [Fact]
        public void FindErrorsReportsTemplatesThatUseUnknownVariables()
        {
            var connector = Connector(25);
            var known = new WorkflowVariableCollection(SimpleVariable.Text("recipient"), SimpleVariable.Text("order"));
            var good = connector.ParseTask(TaskInput.ToElement(new EmailTaskConfig { To = "{recipient}", Subject = "Order {order}" }));
            // {nothere} is not in the known collection, so FindErrors reports a blocker. The good
            // task uses only recipient and order and reports nothing.
            var bad = connector.ParseTask(TaskInput.ToElement(new EmailTaskConfig { To = "{recipient}", Subject = "Order {nothere}" }));

            Assert.Empty(good.FindErrors(known));
            Assert.Contains(bad.FindErrors(known), e => e.IsBlocker);
        }
    }
}
