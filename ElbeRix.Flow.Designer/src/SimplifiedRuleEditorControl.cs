/*
 * A WinForms row that edits one SimplifiedRule as a left variable, an operator and a right
 * operand, laid out in a three-column table. Choosing a variable refills the operator combo with
 * the operators that apply to it. Choosing an operator shows the right operand editor only for
 * binary operators. Bind loads an existing rule, or sets up an empty row when the rule is null,
 * while Rule builds a new SimplifiedRule from the current selections on each read. IsAcceptble and
 * the AcceptableChanged event report whether those selections form a complete rule.
 */
namespace ElbeRix.Flow.Designer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using ElbeRix.Controls;
    using ElbeRix.Controls.Variable;
    using ElbeRix.Flow.Designer.Rules;
    using ElbeRix.Flow.Designer.Util;
    using ElbeRix.Flow.Engine.Model.Variables;
    using ElbeRix.Framework.Util;

    public class SimplifiedRuleEditorControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;

        #region Private Constructors and Methods

        private System.Windows.Forms.ComboBox operatorCombo;
        private ElbeRix.Controls.Variable.VariableBrowserControl variableBrowser;
        private ElbeRix.Controls.SplitButtonControls.VariableOrLiteralControl variableOrLiteralControl;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;

        /// <summary>
        /// The handlers are attached after InitializeComponent because the child controls exist
        /// only from then on.
        /// </summary>
        public SimplifiedRuleEditorControl()
        {
            this.InitializeComponent();
            this.variableBrowser.VariableReferenceChanged += new EventHandler(this.variableBrowser_VariableReferenceChanged);
            this.variableOrLiteralControl.AcceptableChanged += new EventHandler(this.variableOrLiteralControl_AcceptableChanged);
        }

        #endregion

        #region Public Methods

        /// <summary> Sets up this editor. </summary>
        public void Bind(IVariableSpace variableSpace, SimplifiedRule ruleOrNull)
        {
            // The operator combo gets its items only in the variable-change handler, so the left
            // variable is bound before an operator is selected below. This happens even when the
            // rule is null.
            this.variableBrowser.Bind(variableSpace, ruleOrNull.With(r => r.LeftOperandVariableUsage), false, new[] { WorkflowVariable.VariableType.Text, WorkflowVariable.VariableType.Int, WorkflowVariable.VariableType.DateTime }, true);

            if (ruleOrNull != null)
            {
                // The items are KeyValuePair entries set as DataSource by the variable-change
                // handler. The entry whose Key equals the rule's operator is selected.
                this.operatorCombo.SelectedItem = this.operatorCombo.Items.Cast<KeyValuePair<SimplifiedRule.SimplifiedRuleOperator, string>>().FirstOrDefault(p => p.Key == ruleOrNull.Operator);

                // The rule's own flag decides whether the right operand is bound as a literal or
                // as a variable reference. A null rule gets the right editor bound to the variable
                // space with no value.
                if (ruleOrNull.IsRightOperandLiteral)
                {
                    this.variableOrLiteralControl.BindLiteral(variableSpace, ruleOrNull.RightOperandLiteral);
                }
                else
                {
                    this.variableOrLiteralControl.BindVariableReference(variableSpace, ruleOrNull.RightOperandVariableUsage);
                }
            }
            else
            {
                this.variableOrLiteralControl.Bind(variableSpace);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Built fresh on each read, so changing the returned rule has no effect on the editor.
        /// </summary>
        public SimplifiedRule Rule
        {
            get
            {
                SimplifiedRule rule = new SimplifiedRule()
                {
                    LeftOperandVariableUsage = (DesignerVariableUsage)this.variableBrowser.VariableUsage,
                    Operator = this.SelectedOperator
                };

                // The right operand is filled in only for binary operators. A unary operator
                // leaves both right-operand properties at their defaults, even if the hidden
                // editor still holds a value.
                if (SimplifiedRule.IsBinaryOperator(this.SelectedOperator))
                {
                    if (this.variableOrLiteralControl.IsLiteral)
                    {
                        rule.RightOperandLiteral = this.variableOrLiteralControl.Literal;
                    }
                    else
                    {
                        rule.RightOperandVariableUsage = (DesignerVariableUsage)this.variableOrLiteralControl.VariableUsage;
                    }
                }

                return rule;
            }
        }

        /// <summary> Returns True if the SimplifiedRule specified by this editor and the data type of its operands match.  </summary>
        /// <remarks>If False, saving will be disabled.</remarks>
        public bool IsAcceptble
        {
            // Four checks must all pass: a left variable is chosen, it is not Boolean, an operator
            // is selected, and the right operand is acceptable when its editor is shown. Visible
            // reads false while this row itself is not shown, so the right operand is skipped then
            // as well.
            get
            {
                return
                    this.variableBrowser.VariableUsage != null
                    && (this.variableBrowser.VariableUsage.ExpectedType != WorkflowVariable.VariableType.Boolean)
                    && this.SelectedOperator != SimplifiedRule.SimplifiedRuleOperator.None
                    && (!this.variableOrLiteralControl.Visible || this.variableOrLiteralControl.IsAcceptable);
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised with this row as sender when the operator list, the operator or the right
        /// operand's acceptability changes. It can fire when IsAcceptble has not changed.
        /// </summary>
        public event EventHandler AcceptableChanged;

        #endregion

        #region Private Methods

        private void OnAcceptableChanged()
        {
            if (this.AcceptableChanged != null)
            {
                this.AcceptableChanged(this, new EventArgs());
            }
        }

        /// <summary>Notifies parent SimplifiedRuleEditor.AcceptableChanged handlers if the value changes.</summary>
        private void variableOrLiteralControl_AcceptableChanged(object sender, EventArgs e)
        {
            this.OnAcceptableChanged();
        }

        #endregion
        #region Private Methods

        /// <summary> Resets the operator combo whenever the selected variable is changed. </summary>
        private void variableBrowser_VariableReferenceChanged(object sender, EventArgs e)
        {
            // Save the selected combo item so we can fix it if it's still there after updating.
            object selectedItem = this.operatorCombo.SelectedItem;

            // The operator combo stays hidden while no variable is chosen.
            this.operatorCombo.Visible = this.variableBrowser.VariableUsage != null;

            this.operatorCombo.ValueMember = "Key";        // SimplifiedRuleOperator enum
            this.operatorCombo.DisplayMember = "Value";    // Description string.
            // Replacing DataSource rebuilds the items and drops the old selection. Each operator
            // is paired with the text GetEnumValueDescription returns for it.
            this.operatorCombo.DataSource = SimplifiedRule.GetApplicableOperators(this.variableBrowser.VariableUsage)
                                                            .Select(o => new KeyValuePair<SimplifiedRule.SimplifiedRuleOperator, string>(o, o.GetEnumValueDescription()))
                                                            .ToList();
            // Handlers called here see whatever selection the new DataSource left, not the one
            // restored below.
            this.OnAcceptableChanged();

            // KeyValuePair is a struct compared field by field, so Contains finds an equal pair in
            // the rebuilt list, namely the same operator with the same description.
            if (selectedItem != null && this.operatorCombo.Items.Contains(selectedItem))
            {
                this.operatorCombo.SelectedItem = selectedItem;
            }
        }

        private SimplifiedRule.SimplifiedRuleOperator SelectedOperator
        {
            // With no selected item, the nullable is null and None is returned.
            get { return (this.operatorCombo.SelectedItem as KeyValuePair<SimplifiedRule.SimplifiedRuleOperator, string>?)?.Key ?? SimplifiedRule.SimplifiedRuleOperator.None; }
        }

        /// <summary> Chooses the right literal editor whenever the operator changes. </summary>
        private void operatorCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Binary operators need a right operand, so the editor is shown only for them;
            // IsAcceptble checks this visibility.
            if (SimplifiedRule.IsBinaryOperator(this.SelectedOperator))
            {
                this.variableOrLiteralControl.Visible = true;
            }
            else
            {
                this.variableOrLiteralControl.Visible = false;
            }

            // Raised on every operator change, because both the operator and the right editor's
            // visibility feed IsAcceptble.
            this.OnAcceptableChanged();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the variable browser, the operator combo and the right operand editor in columns
        /// 0, 1 and 2. The outer columns share the spare width 50/50, and the middle column is
        /// sized automatically. The combo and the right editor start hidden until a variable and a
        /// binary operator are chosen.
        /// </summary>
        private void InitializeComponent()
        {
this.operatorCombo = new System.Windows.Forms.ComboBox();
this.variableOrLiteralControl = new ElbeRix.Controls.SplitButtonControls.VariableOrLiteralControl();
this.variableBrowser = new ElbeRix.Controls.Variable.VariableBrowserControl();
this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
this.tableLayoutPanel.SuspendLayout();
this.SuspendLayout();
// 
// operatorCombo
// 
this.operatorCombo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
this.operatorCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
this.operatorCombo.Font = new System.Drawing.Font("Segoe UI", 8.25F);
this.operatorCombo.FormattingEnabled = true;
this.operatorCombo.Location = new System.Drawing.Point(256, 2);
this.operatorCombo.Margin = new System.Windows.Forms.Padding(2);
this.operatorCombo.Name = "operatorCombo";
this.operatorCombo.Size = new System.Drawing.Size(106, 21);
this.operatorCombo.TabIndex = 2;
this.operatorCombo.Visible = false;
this.operatorCombo.SelectedIndexChanged += new System.EventHandler(this.operatorCombo_SelectedIndexChanged);
// 
// variableOrLiteralControl
// 
this.variableOrLiteralControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
this.variableOrLiteralControl.BackColor = System.Drawing.Color.White;
this.variableOrLiteralControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
this.variableOrLiteralControl.Location = new System.Drawing.Point(366, 2);
this.variableOrLiteralControl.Margin = new System.Windows.Forms.Padding(2);
this.variableOrLiteralControl.Name = "variableOrLiteralControl";
this.variableOrLiteralControl.Size = new System.Drawing.Size(250, 21);
this.variableOrLiteralControl.TabIndex = 5;
this.variableOrLiteralControl.Visible = false;
// 
// variableBrowser
// 
this.variableBrowser.AllWhite = false;
this.variableBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
this.variableBrowser.Location = new System.Drawing.Point(0, 2);
this.variableBrowser.Margin = new System.Windows.Forms.Padding(0, 2, 2, 2);
this.variableBrowser.Name = "variableBrowser";
this.variableBrowser.Size = new System.Drawing.Size(252, 21);
this.variableBrowser.TabIndex = 4;
// 
// tableLayoutPanel
// 
this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
this.tableLayoutPanel.ColumnCount = 3;
this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
this.tableLayoutPanel.Controls.Add(this.variableOrLiteralControl, 2, 0);
this.tableLayoutPanel.Controls.Add(this.variableBrowser, 0, 0);
this.tableLayoutPanel.Controls.Add(this.operatorCombo, 1, 0);
this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
this.tableLayoutPanel.Name = "tableLayoutPanel";
this.tableLayoutPanel.RowCount = 1;
this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
this.tableLayoutPanel.Size = new System.Drawing.Size(618, 25);
this.tableLayoutPanel.TabIndex = 6;
// 
// SimplifiedRuleEditorControl
// 
this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
this.Controls.Add(this.tableLayoutPanel);
this.Name = "SimplifiedRuleEditorControl";
this.Size = new System.Drawing.Size(618, 25);
this.tableLayoutPanel.ResumeLayout(false);
this.ResumeLayout(false);

        }
    }
}
