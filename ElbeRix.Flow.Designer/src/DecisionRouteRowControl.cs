/*
 * Hosts one editable decision route rule in a row. A bind call picks either a simplified rule
 * editor or a script expression code editor by rule type, places it in the row's panel and
 * remembers the type. IsAcceptable and Rule read back from whichever editor was created, so one of
 * the Bind methods must run before either is used. The simplified editor's acceptability changes
 * are passed on through AcceptableChanged, and the remove button takes the row out of its parent
 * and then raises RemovedItself.
 */
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Rules;
using System;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer
{
    public partial class DecisionRouteRowControl : UserControl
    {
        CodeEditorControl? codeEditor;
        SimplifiedRuleEditorControl? simplifiedEditor;

        /// <summary>
        /// Set by both bind methods; it decides which of the two editor fields IsAcceptable and
        /// Rule dereference.
        /// </summary>
        FlowRuleType ruleType;

        public DecisionRouteRowControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both arguments are checked for null here but not in BindNew. The rule's Type must match
        /// its runtime class, because the rule is cast to SimplifiedRule or ScriptExpressionRule
        /// according to it.
        /// </summary>
        public void BindExisting(Engine.Model.Variables.IVariableSpace variableSpace, global::Engine.Scripting2.IEnvironment<global::Engine.Scripting2.IModule<global::Engine.Scripting2.Typing.Symbol>>? modules, FlowRule rule)
        {
            if (rule == null)
                throw new ArgumentNullException(nameof(rule));
            if (variableSpace == null)
                throw new ArgumentNullException(nameof(variableSpace));

            this.ruleType = rule.Type;
            if (rule.Type == FlowRuleType.Simplified)
                CreateAndAddSimplifiedEditor(variableSpace, ((SimplifiedRule)rule));
            else if (rule.Type == FlowRuleType.ScriptExpression)
                CreateAndAddScriptEditor(variableSpace, modules, ((ScriptExpressionRule)rule).Expression);
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Starts an empty rule of the given type: the simplified editor is bound with no rule, and
        /// the script editor gets an empty expression. Any other type throws
        /// NotImplementedException.
        /// </summary>
        public void BindNew(Engine.Model.Variables.IVariableSpace variableSpace, global::Engine.Scripting2.IEnvironment<global::Engine.Scripting2.IModule<global::Engine.Scripting2.Typing.Symbol>>? modules, FlowRuleType type)
        {
            this.ruleType = type;
            if (type == FlowRuleType.Simplified)
                CreateAndAddSimplifiedEditor(variableSpace, null);
            else if (type == FlowRuleType.ScriptExpression)
                CreateAndAddScriptEditor(variableSpace, modules, "");
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Script rows are always acceptable; only simplified rows defer to their editor.
        /// </summary>
        public bool IsAcceptable => this.ruleType != FlowRuleType.Simplified || simplifiedEditor!.IsAcceptble;

        public event EventHandler? AcceptableChanged;

        void CreateAndAddScriptEditor(Engine.Model.Variables.IVariableSpace variableSpace, global::Engine.Scripting2.IEnvironment<global::Engine.Scripting2.IModule<global::Engine.Scripting2.Typing.Symbol>>? modules, string expression)
        {
            var editor = new CodeEditorControl();
            editor.Tokenizer = new TemplateStringTokenizer(variableSpace, null, modules, TokenizerType.Script, null);
            editor.Font = new System.Drawing.Font("Courier New", 10);
            editor.Text = expression;
            editor.Margin = new Padding(0, 0, 0, 1);
            // The editor starts at the panel's width and, anchored on all sides, stretches with
            // it.
            editor.Width = panel.Width;
            editor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            editor.ConfigureStandardBehaviour();

            this.codeEditor = editor;
            panel.Controls.Add(editor);
        }

        void CreateAndAddSimplifiedEditor(Engine.Model.Variables.IVariableSpace variableSpace, SimplifiedRule? ruleOrNull)
        {
            var editor = new SimplifiedRuleEditorControl();
            editor.Bind(variableSpace, ruleOrNull);
            editor.Dock = DockStyle.Fill;
            // Forwards the event with this row as sender and null arguments. The script editor has
            // no such link, so only simplified rows raise AcceptableChanged.
            editor.AcceptableChanged += delegate
            {
                AcceptableChanged?.Invoke(this, null);
            };

            this.simplifiedEditor = editor;
            panel.Controls.Add(editor);
        }

        public FlowRule Rule
        {
            get
            {
                // Throws rather than return a partial rule. For a script row, every read builds a
                // new ScriptExpressionRule from the current editor text.
                if (!IsAcceptable)
                    throw new InvalidOperationException("The control state is not acceptable");

                if (ruleType == FlowRuleType.ScriptExpression)
                    return new ScriptExpressionRule { Expression = codeEditor!.Text };
                else
                    return simplifiedEditor!.Rule;
            }
        }

        public event EventHandler? RemovedItself;

        private void removeButton_Click(object sender, EventArgs e)
        {
            // The row is removed before the event is raised, so handlers already see it gone from
            // its parent.
            this.Parent.Controls.Remove(this);
            RemovedItself?.Invoke(this, null);
        }
    }
}
