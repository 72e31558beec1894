/*
 * Tests RestConnector and its task editor. A bound RestTaskConfig round-trips through
 * CommandElementContents with method and URL intact. A new step defaults to GET and is not
 * acceptable until it has an address. Parsed tasks report undeclared template variables and answer
 * searches.
 */
using System;
using System.Linq;
using ElbeRix.Flow.Connector.UI;
using ElbeRix.Flow.Connector.UI.Http.Rest;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.Search;
using Xunit;

namespace ElbeRix.Flow.Connector.Tests
{
    public class RestConnectorTests
    {
        private static RestConnector Connector()
        {
            var connector = new RestConnector();
            connector.Initialize(null, new FlowConnectorPrivateStorage(connector), "rest", Guid.NewGuid());
            return connector;
        }

        [Fact]
        public void TheEditorOpensOnItsTaskConfigAndWritesItBack()
        {
            var connector = Connector();
            var editor = new RestConnectorUI().CreateTaskEditor(connector, null);
            var element = TaskInput.ToElement(new RestTaskConfig { Method = "POST", Url = "http://127.0.0.1:8080/orders/{id}" });

            editor.Bind(element, new WorkflowVariableCollection(SimpleVariable.Text("id")));

            Assert.True(editor.IsAcceptable);
            var written = RestConnectorTask.ParseRestTaskConfig(editor.CommandElementContents.Single());
            Assert.Equal("POST", written.Method);
            Assert.Equal("http://127.0.0.1:8080/orders/{id}", written.Url);
            // The designer description is built from "REST call to" followed by the unexpanded
            // URL.
            Assert.Equal("REST call to http://127.0.0.1:8080/orders/{id}", connector.ParseTask(editor.CommandElementContents.Single()).DesignerDescription);
        }

        [Fact]
        public void ANewStepGetsGetAndIsNotAcceptableWithoutAddress()
        {
            var editor = new RestConnectorUI().CreateTaskEditor(Connector(), null);

            // Binding null stands for a new step.
            editor.Bind(null, WorkflowVariableCollection.Empty());

            Assert.False(editor.IsAcceptable);
            Assert.Equal("GET", RestConnectorTask.ParseRestTaskConfig(editor.CommandElementContents.Single()).Method);
        }

        [Fact]
        public void FindErrorsAndSearchLookAtTheAddress()
        {
            var space = new WorkflowVariableCollection(SimpleVariable.Text("id"));
            var known = Connector().ParseTask(TaskInput.ToElement(new RestTaskConfig { Method = "GET", Url = "http://127.0.0.1/orders/{id}" }));
            // {verb} in the method and {missing} in the URL are both undeclared, giving two
            // errors, while {id} is declared.
            var unknown = Connector().ParseTask(TaskInput.ToElement(new RestTaskConfig { Method = "{verb}", Url = "http://127.0.0.1/orders/{missing}" }));

            Assert.Empty(known.FindErrors(space));
            Assert.Equal(2, unknown.FindErrors(space).Count());
            // orders appears in the URL and matches, but GET, present only as the method, does not
            // match, so the method is not searched.
            Assert.True(known.TrySearch(new SearchCondition("orders", false, false, true), out var match));
            Assert.NotNull(match);
            Assert.False(known.TrySearch(new SearchCondition("GET", false, false, true), out _));
        }
    }
}
