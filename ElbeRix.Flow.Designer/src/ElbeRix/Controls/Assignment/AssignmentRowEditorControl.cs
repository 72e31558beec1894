/*
 * Edits one assignment row: a variable name box, an equals label and an expression editor.
 * Whenever the expression text changes, the row parses it as a template; for a single expression
 * it infers the return variable type on a background task and sets it on the name box, and in
 * every other case it sets Text. SetVariableSpace supplies the variables and modules used both for
 * that inference and for the editor's tokenizer. Tab moves focus from the name box to the
 * expression, and from the expression to the next row's name box.
 */
using ElbeRix.Flow.Designer.CodeEditor;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.Util;

namespace ElbeRix.Controls.Assignment
{
    public partial class AssignmentRowEditorControl : UserControl
    {
        /// <summary>
        /// Both stay null until SetVariableSpace is called; inference uses whatever values they
        /// hold at that moment.
        /// </summary>
        private IVariableSpace variableSpace;
        private IEnvironment<IModule<Symbol>> modules;

        public AssignmentRowEditorControl()
        {
            InitializeComponent();

            rvalueBox.TextChanged += rvalueBox_TextChanged;
            rvalueBox.ConfigureStandardBehaviour();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // TAB
            if (keyData == Keys.Tab)
            {
                // The first Tab moves to the expression box and selects its whole text.
                if (!rvalueBox.Focused)
                {
                    rvalueBox.Focus();
                    rvalueBox.SelectAll();
                }
                else
                {
                    // Finds this row among the parent list editor's rows; on the last row, Tab
                    // moves nowhere but is still consumed.
                    var contentControls = ControlHelper.FindParentControl<ListEditor.ListEditorControl>(this).RowContentControls.ToList();
                    var currentIndex = contentControls.IndexOf(this);
                    var nextIndex = currentIndex + 1;

                    if (nextIndex < contentControls.Count)
                        contentControls[nextIndex].Cast<AssignmentRowEditorControl>().FocusTargetTextBox();
                }

                // Returning true marks Tab as handled, so the default focus movement does not also
                // run.
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        private async void rvalueBox_TextChanged(object sender, EventArgs e)
        {
            await UpdateVariableNameTextBoxType();
        }

        public void FocusTargetTextBox()
        {
            nameBox.GainFocus();
        }

        private async Task UpdateVariableNameTextBoxType()
        {
            var text = rvalueBox.Text;
            var template = FlowTextTemplate.Parse(text);

            if (template.IsSingleExpression(out FlowExpression expr))
            {
                var returnVariableType = WorkflowVariable.VariableType.Text;
                // Inference runs off the UI thread; the await returns to the captured context
                // before nameBox is updated.
                await Task.Run(() =>
                    {
                        // A null result or a null type falls back to Text.
                        returnVariableType = expr.TryGetReturnVariableOrNull(variableSpace, modules)?.Type ??
                                             WorkflowVariable.VariableType.Text;
                    }
                );

                nameBox.VariableType = returnVariableType;
            }
            else
            {
                nameBox.VariableType = WorkflowVariable.VariableType.Text;
            }
        }

        public string Lvalue
        {
            get { return nameBox.Text; }
            set { nameBox.Text = value; }
        }

        public string Rvalue
        {
            get { return rvalueBox.Text; }
            set
            {
                rvalueBox.Text = value ?? "";
                // The update task is not awaited, so the setter returns before the type changes.
                UpdateVariableNameTextBoxType().ContinueWith(t => {});
            }
        }

        public void SetVariableSpace(IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules)
        {
            this.variableSpace = variableSpace;
            this.modules = modules;

            // The tokenizer is replaced so highlighting uses the new variable space and modules.
            rvalueBox.Tokenizer = new TemplateStringTokenizer(variableSpace, modules: modules);
        }
    }
}
