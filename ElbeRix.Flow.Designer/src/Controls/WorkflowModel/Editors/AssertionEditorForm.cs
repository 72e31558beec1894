/*
 * Replaces the base form's property grid with an AssertionEditorControl and enables OK only while
 * the form is editable and the editor reports itself acceptable. That check runs again after Bind,
 * on each AcceptableChanged from the editor, and on SetEditable.
 */
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Dialog around the assertion editor; OK is available only while every rule is acceptable
    /// and the form is editable.
    /// </summary>
    public class AssertionEditorForm : ConfigurationGridForm
    {
        private readonly AssertionEditorControl editor = new AssertionEditorControl { Dock = DockStyle.Fill };
        private bool isEditable = true;

        public AssertionEditorForm()
        {
            // Removing the inherited grid leaves only the button panel docked at the bottom.
            Controls.Remove(propertyGrid);
            Controls.Add(editor);
            // BringToFront places the editor first in the control order, so it is docked last and
            // fills the space above the buttons.
            editor.BringToFront();
            editor.AcceptableChanged += (s, e) => UpdateOkButton();
        }

        public AssertionConfiguration2 AssertionConfiguration => editor.AssertionConfiguration;

        public void Bind(IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, AssertionConfiguration2 configOrNull, TranslationContainer translationContainer)
        {
            editor.Bind(variableSpace, modules, configOrNull, translationContainer);
            UpdateOkButton();
        }

        public override void SetEditable(bool isEditable)
        {
            this.isEditable = isEditable;
            editor.Enabled = isEditable;
            UpdateOkButton();
        }

        private void UpdateOkButton()
        {
            // SetEditable does not call the base method, so the OK state is decided only here.
            okButton.Enabled = isEditable && editor.IsAcceptable;
        }
    }
}
