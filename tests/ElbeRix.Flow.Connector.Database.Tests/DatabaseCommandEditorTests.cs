using System.Linq;
using System.Xml.Linq;
using ElbeRix.Flow.Connector.UI;
using ElbeRix.Flow.Engine.Model.Variables;
using Xunit;

namespace ElbeRix.Flow.Connector.Database.Tests
{
    public class DatabaseCommandEditorTests
    {
        [Fact]
        public void EditorOpensOnTheTaskConfigAndWritesItBackUnchanged()
        {
            var connector = MariaDb.Connector();
            var task = MariaDb.Task("singleValueQuery", "select name from customers where id = @id",
                new XAttribute("defaultValue", "nobody"), new XAttribute("runAs", ""));

            using (var editor = (DatabaseCommandEditor)new DatabaseConnectorUI().CreateTaskEditor(connector, null))
            {
                // id is declared as a variable so @id in the code refers to a known name.
                editor.Bind(task, new WorkflowVariableCollection(SimpleVariable.Number("id")));

                // The editor writes back exactly one element, with the task's name, code and
                // defaultValue unchanged.
                var written = editor.CommandElementContents.Single();
                Assert.Equal(MariaDb.Ns + "singleValueQuery", written.Name);
                Assert.Equal("select name from customers where id = @id", written.Element(MariaDb.Ns + "code").Value);
                Assert.Equal("nobody", written.Attribute("defaultValue").Value);
                // singleValueQuery maps to a single value, not a table or record.
                Assert.Equal(FlowConnectorOutputType.Value, editor.RootOutputType);
                Assert.True(editor.IsAcceptable);
                Assert.True(editor.IsReversible);
            }
        }
    }
}
