/*
 * Checks that the database task editor, created through DatabaseConnectorUI for a MariaDB
 * connector, reads a task configuration and writes it back. The first test binds a
 * singleValueQuery and expects the same command element back, with an output type of Value. The
 * second binds a MySQL script, which opens with no call type selected, and presses the validate
 * button. Private controls are reached by field name and the protected OnClick is invoked through
 * reflection, so the editor never has to be shown.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
                // The variable collection declares id as a number, so @id in the SQL refers to a
                // known variable.
                editor.Bind(task, new WorkflowVariableCollection(SimpleVariable.Number("id")));

                // Single also asserts that exactly one command element is written back.
                var written = editor.CommandElementContents.Single();
                Assert.Equal(MariaDb.Ns + "singleValueQuery", written.Name);
                Assert.Equal("select name from customers where id = @id", written.Element(MariaDb.Ns + "code").Value);
                Assert.Equal("nobody", written.Attribute("defaultValue").Value);
                // A singleValueQuery task maps to the Value output type.
                Assert.Equal(FlowConnectorOutputType.Value, editor.RootOutputType);
                Assert.True(editor.IsAcceptable);
                Assert.True(editor.IsReversible);
            }
        }

        [Fact]
        public void ValidateWithNoCallTypeSelectedChecksTheSqlAsTyped()
        {
            // MySQL connectors are not offered the script call type, so a saved MySQL script opens
            // with no call type selected.
            var task = MariaDb.Task("script", "update customers set name = @name where id = 1");

            using (var editor = (DatabaseCommandEditor)new DatabaseConnectorUI().CreateTaskEditor(MariaDb.Connector(), null))
            {
                editor.Bind(task, new WorkflowVariableCollection(SimpleVariable.Text("name")));
                // With no call type selected, nothing is written back.
                Assert.Empty(editor.CommandElementContents);

                // GetField returns null for an unknown name, so renaming either private field
                // makes this throw a NullReferenceException rather than fail an assertion.
                Control Field(string name) => (Control)typeof(DatabaseCommandEditor).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
                // Invoking the protected OnClick raises the button's Click handlers without a
                // mouse or a window.
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field("validateSqlButton"), new object[] { EventArgs.Empty });

                // After validation the editor still holds the SQL exactly as typed.
                Assert.Equal("update customers set name = @name where id = 1", Field("scintilla").Text);
            }
        }
    }
}
