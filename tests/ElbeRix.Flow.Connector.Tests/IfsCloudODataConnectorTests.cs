/*
 * Tests IfsCloudODataConnector and its task editor. Binding a task element fills the editor, and
 * CommandElementContents writes the same script back. An empty or whitespace script is not
 * acceptable, and typing into the CodeEditorControl raises AcceptableChanged. Parameter templates
 * follow the declared variables that the script names.
 */
using System;
using System.Linq;
using ElbeRix.Flow.Connector.UI.Http.IfsCloud.OData;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Engine.Model.Variables;
using Xunit;

namespace ElbeRix.Flow.Connector.Tests
{
    public class IfsCloudODataConnectorTests
    {
        private static IfsCloudODataConnector Connector()
        {
            var connector = new IfsCloudODataConnector();
            connector.Initialize(null, new FlowConnectorPrivateStorage(connector), "ifs", Guid.NewGuid());
            return connector;
        }

        [Fact]
        public void TheEditorOpensOnItsTaskConfigAndWritesItBack()
        {
            var editor = new IfsCloudODataConnectorUI().CreateTaskEditor(Connector(), null);
            var space = new WorkflowVariableCollection(SimpleVariable.Text("orderNo"));

            editor.Bind(TaskInput.ToElement(new IfsCloudODataTaskConfig { Script = "CustomerOrders(orderNo)" }), space);

            Assert.True(editor.IsAcceptable);
            Assert.Equal("CustomerOrders(orderNo)", IfsCloudODataConnectorTask.ParseRestTaskConfig(editor.CommandElementContents.Single()).Script);

            editor.Bind(TaskInput.ToElement(new IfsCloudODataTaskConfig { Script = "  " }), space);
            Assert.False(editor.IsAcceptable);
        }

        [Fact]
        public void TypingAScriptTellsTheStepEditorItIsNowAcceptable()
        {
            var editor = new IfsCloudODataConnectorUI().CreateTaskEditor(Connector(), null);
            editor.Bind(null, WorkflowVariableCollection.Empty());
            int raised = 0;
            editor.AcceptableChanged += (s, e) => raised++;

            // Setting Text on the single code editor inside the editor's control moves the bound
            // empty task to acceptable and raises AcceptableChanged exactly once.
            editor.Control.Controls.OfType<CodeEditorControl>().Single().Text = "return orders";

            Assert.Equal(1, raised);
            Assert.True(editor.IsAcceptable);
        }

        [Fact]
        public void EachVariableTheScriptNamesBecomesOneParameter()
        {
            var task = Connector().ParseTask(TaskInput.ToElement(new IfsCloudODataTaskConfig { Script = "return a + b + a" }));

            // The script names a twice and b once, but only a is declared, so exactly one
            // parameter results: a, with template {a). The duplicate a gives a single parameter,
            // and the undeclared b gives none.
            var templates = task.GetParameterTemplates(new WorkflowVariableCollection(SimpleVariable.Number("a"))).ToList();

            Assert.Equal("a", templates.Single().Name);
            Assert.Equal("{a}", templates.Single().Template.Text);
        }
    }
}
