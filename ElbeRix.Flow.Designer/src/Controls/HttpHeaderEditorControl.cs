/*
 * Edits one HTTP header row: an include checkbox, a name combo that suggests common header names,
 * a value template editor, and a remove button. Bind or BindNew loads the row and sets up the
 * editor's tokenizer from the variable space. ToHeader reads the current state back into a
 * RestCallHeader.
 */
#region

using System;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.StepConfiguration.Rest;
using ElbeRix.Flow.Engine.Model.Variables;

#endregion

namespace ElbeRix.Flow.Designer.Controls
{
    public partial class HttpHeaderEditorControl : UserControl
    {
        public HttpHeaderEditorControl()
        {
            InitializeComponent();

            valueEditor.ConfigureStandardBehaviour();
            valueEditor.HasBorder = true;

            // The heights are matched after the editor is configured, so all controls in the row
            // line up with it.
            nameCombo.Height = valueEditor.Height;
            removeButton.Height = valueEditor.Height;
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // Only detaches the row from its container; nothing is disposed here.
            Parent.Controls.Remove(this);
        }

        public void BindNew(IVariableSpace variableSpace)
        {
            // New headers start included, and the name and value are left as they are.
            includeCheckBox.Checked = true;
            // Both bind paths give the tokenizer the variable space and an empty module
            // environment.
            valueEditor.ConfigureTokenizer(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance);
        }

        public void Bind(RestCallHeader header, IVariableSpace variableSpace)
        {
            includeCheckBox.Checked = header.Include;
            nameCombo.Text = header.Name;
            valueEditor.Text = header.ValueTemplate;
            valueEditor.ConfigureTokenizer(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance);
        }

        public RestCallHeader ToHeader()
        {
            return new RestCallHeader
            {
                Include = includeCheckBox.Checked,
                Name = nameCombo.Text,
                ValueTemplate = valueEditor.Text
            };
        }
    }
}
