namespace ElbeRix.Flow.Designer.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using ElbeRix.Flow.Designer.CodeEditor;
    using ElbeRix.Flow.Designer.Util;
    using ElbeRix.Flow.Engine.Model.Variables;
    using global::Engine.Scripting2;
    using global::Engine.Scripting2.Typing;

    /// <summary>
    /// Edits a VariableOrExpression: a choice between a variable of the space and a template
    /// expression. Only the editor of the chosen kind is shown; the other value is kept.
    /// </summary>
    public class VariableOrExpressionControl : UserControl
    {
        private const int VariableIndex = 0;
        private const int ExpressionIndex = 1;

        private readonly ComboBox kindComboBox;
        private readonly ComboBox variableComboBox;
        private readonly CodeEditorControl expressionEditor;
        private bool binding;
        private DesignerVariableUsage boundVariable;

        public VariableOrExpressionControl()
        {
            kindComboBox = new ComboBox { Dock = DockStyle.Left, Width = 90, DropDownStyle = ComboBoxStyle.DropDownList };
            kindComboBox.Items.AddRange(new object[] { "Variable", "Expression" });
            variableComboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            expressionEditor = new CodeEditorControl { Dock = DockStyle.Fill, HasBorder = false };
            expressionEditor.ConfigureStandardBehaviour();

            Controls.Add(variableComboBox);
            Controls.Add(expressionEditor);
            Controls.Add(kindComboBox);
            Height = variableComboBox.PreferredHeight;

            kindComboBox.SelectedIndexChanged += (s, e) =>
            {
                ShowChosenEditor();
                OnValueOrExpressionChanged();
            };
            variableComboBox.SelectedIndexChanged += (s, e) => OnValueOrExpressionChanged();
            expressionEditor.TextChanged += (s, e) => OnValueOrExpressionChanged();
        }

        /// <summary>
        /// Raised whenever the kind, the variable or the expression changes (not while binding).
        /// </summary>
        public event EventHandler ValueOrExpressionChanged;

        /// <summary>
        /// The value as edited, a new object each time.
        /// </summary>
        public VariableOrExpression ValueOrExpression
        {
            get
            {
                var name = variableComboBox.SelectedItem as string;
                return new VariableOrExpression
                {
                    IsExpression = kindComboBox.SelectedIndex == ExpressionIndex,
                    Variable = name == null ? null
                        : name == boundVariable?.ToString() ? boundVariable
                        : new DesignerVariableUsage { Path = new List<string> { name } },
                    Expression = expressionEditor.Text
                };
            }
        }

        /// <summary>
        /// Shows the value; the variable list offers the names of the space, plus the bound
        /// variable's root when the space does not hold it (so an unknown variable is not lost).
        /// </summary>
        public void Bind(VariableOrExpression value, IVariableSpace variableSpace)
        {
            binding = true;
            try
            {
                var space = variableSpace ?? EmptyVariableSpace.Instance;
                expressionEditor.ConfigureTokenizer(space, EmptyEnvironment<IModule<Symbol>>.Instance);

                var names = space.Select(v => v.Name).ToList();
                boundVariable = value?.Variable != null && value.Variable.Path.Count > 0 ? value.Variable : null;
                var bound = boundVariable?.ToString();
                if (bound != null && !names.Contains(bound))
                {
                    names.Add(bound);
                }
                variableComboBox.Items.Clear();
                variableComboBox.Items.AddRange(names.OrderBy(n => n).Cast<object>().ToArray());
                variableComboBox.SelectedItem = bound;

                expressionEditor.Text = value?.Expression ?? string.Empty;
                kindComboBox.SelectedIndex = value != null && value.IsExpression ? ExpressionIndex : VariableIndex;
                ShowChosenEditor();
            }
            finally
            {
                binding = false;
            }
        }

        private void ShowChosenEditor()
        {
            var isExpression = kindComboBox.SelectedIndex == ExpressionIndex;
            expressionEditor.Visible = isExpression;
            variableComboBox.Visible = !isExpression;
        }

        private void OnValueOrExpressionChanged()
        {
            if (!binding)
            {
                ValueOrExpressionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
