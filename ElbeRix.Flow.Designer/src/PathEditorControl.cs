/*
 * A WinForms control that edits one route: a label text box, a relation combo and a list of
 * SimplifiedRuleEditorControl rows, one row per rule. Bind stores the variable space and, when
 * given a rule collection, sets the combo and adds a row for each rule; rows added later through
 * the list editor's Add button reuse that stored variable space. RuleCollection builds a fresh
 * FlowRuleCollection from the combo and the rows each time it is read. OnLoad wires the list
 * editor and label box events and re-raises them as RulesChanged and LabelTextChanged. The
 * control's height follows the rule list editor, so the optional bottom border line sits just
 * below it.
 */
namespace ElbeRix.Flow.Designer
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Flow.Designer.Rules;
    using Flow.Designer.Util;
    using ElbeRix.Flow.Engine.Model.Variables;

    public class PathEditorControl : UserControl
    {
        #region Private Constructors and Methods

        private System.ComponentModel.IContainer components;
 
        private System.Windows.Forms.Label targetStepLabel;
        private ElbeRix.Controls.ListEditor.ListEditorControl ruleListEditor;
        private System.Windows.Forms.ComboBox conditionRelationCombo;
        private System.Windows.Forms.TextBox labelTextBox;
        private System.Windows.Forms.Label clDataSetWarningLabel;

        /// <summary> The relation of each relation combo item, in the order InitializeComponent lists them. </summary>
        private static readonly FlowRuleCollection.RuleRelation[] comboRelations = { FlowRuleCollection.RuleRelation.Any, FlowRuleCollection.RuleRelation.All, FlowRuleCollection.RuleRelation.None };

        public PathEditorControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised with this control as sender and null EventArgs when the rule list editor reports
        /// that its rules changed.
        /// </summary>
        public event EventHandler RulesChanged;

        #endregion

        #region Protected Methods

        /// <summary>
        /// Passes sender and args through unchanged; the OnLoad handler calls it with null args.
        /// </summary>
        protected void OnRulesChanged(object sender, EventArgs args)
        {
            if (this.RulesChanged != null)
            {
                this.RulesChanged(sender, args);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// When true, OnPaint draws a black line along the bottom pixel row. Setting it does not
        /// invalidate the control, so the line changes only on the next repaint.
        /// </summary>
        public bool BottomBorder { get; set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Handlers are attached here, not in the constructor, so events raised before the control
        /// loads are not forwarded.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.ruleListEditor.Resize += new EventHandler(this.ruleEditorControl_Resize);
            this.ruleListEditor.AddButtonClick +=
                new EventHandler<ElbeRix.Controls.ListEditor.ListEditorControl.AddButtonClickEventArgs>
                (this.ruleListEditorControl_AddButtonClick);


            this.ruleListEditor.RemoveButtonClick +=
                new EventHandler<ElbeRix.Controls.ListEditor.ListEditorControl.RemoveButtonClickEventArgs>
                (this.ruleEditorControl_RemoveButtonClick);

            this.labelTextBox.TextChanged += (a, b) =>
                {
                    if (this.LabelTextChanged != null)
                    {
                        this.LabelTextChanged(this, new EventArgs());
                    }
                };

            // RulesChanged handlers receive null EventArgs and must not read them.
            this.ruleListEditor.RulesChanged += (a, b) =>
                {
                    this.OnRulesChanged(this, null);
                };

            base.OnLoad(e);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// VariableSpace is stored before any row is created, because CreateNewConditionEditor
        /// reads it. A null collection leaves the combo and the rule list as they are. New rows are
        /// appended to any existing rows and do not replace them.
        /// </summary>
        public void Bind(WorkflowVariableCollection variableSpace, FlowRuleCollection rulesOrNull)
        {
            this.VariableSpace = variableSpace;
            if (rulesOrNull != null)
            {
                // The list editor is docked to the bottom, so its Top moves as it grows. Saving
                // Top first keeps the list just below the combo after the height is recomputed.
                int initialTop = this.ruleListEditor.Top;
                // IndexOf maps the relation to the combo index: Any 0, All 1, None 2. A relation
                // missing from the array gives -1, which clears the selection.
                this.conditionRelationCombo.SelectedIndex = Array.IndexOf(comboRelations, rulesOrNull.Relation);

                foreach (FlowRule rule in rulesOrNull.Rules)
                {
                    SimplifiedRuleEditorControl ruleEditor = this.CreateNewConditionEditor();
                    // A rule that is not a SimplifiedRule becomes null through 'as', so its row
                    // starts empty, like a newly added one.
                    ruleEditor.Bind(this.VariableSpace, rule as SimplifiedRule);
                    this.ruleListEditor.Controls.Add(ruleEditor);
                }

                this.Height = initialTop + this.ruleListEditor.Height + 1; // Add 1 to make room for bottom border.
            }
        }

        #endregion

        #region Public Properties

        public FlowRuleCollection RuleCollection
        {
            get
            {
                // The collection is rebuilt from the row editors and the relation combo on every
                // get, so it reflects their current state. No selection, or "None of the other
                // routes are taken", which no relation names, gives the default relation. Every
                // row must be a SimplifiedRuleEditorControl, or the cast throws.
                return new FlowRuleCollection() { Relation = comboRelations.ElementAtOrDefault(this.conditionRelationCombo.SelectedIndex), Rules = this.ruleListEditor.RowContentControls.Cast<SimplifiedRuleEditorControl>().Select(c => c.Rule).Cast<FlowRule>().ToList() };
            }
        }

        #endregion

        /// <summary>
        /// The line runs along y = Height - 1, the last pixel row; at the designer height of 89
        /// that is y = 88.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.BottomBorder)
            {
                e.Graphics.DrawLine(Pens.Black, 0, this.Height - 1, this.ClientSize.Width, this.Height - 1);
            }
        }

        ///<summary> Returns or sets the Text property of the label. </summary>
        public String LabelText
        {
            get { return this.labelTextBox.Text; }
            set { this.labelTextBox.Text = value; }
        }

        #region Public Properties

        /// <summary>
        /// Write-only; the name is shown after an arrow prefix, so "Review" is shown as "→ Review".
        /// </summary>
        public string TargetStepName
        {
            set { this.targetStepLabel.Text = "→ " + value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised from the label box's TextChanged handler attached in OnLoad, so a LabelText set
        /// from code also raises it once the control has loaded.
        /// </summary>
        public event EventHandler LabelTextChanged;

        #endregion

        #region Private Methods

        /// <summary> Checks the number of RouteRules and forbids removal of the last one. </summary>
        private void ruleEditorControl_RemoveButtonClick(object sender, ElbeRix.Controls.ListEditor.ListEditorControl.RemoveButtonClickEventArgs e)
        {
            // Counts the rows in the list editor. When only one is left, setting Cancel keeps it;
            // with more than one row the removal goes ahead.
            if (this.ruleListEditor.Controls.Count == 1)
            {
                MessageBox.Show("There must be at least one rule.");
                e.Cancel = true;
            }
        }

        private void ruleListEditorControl_AddButtonClick(object sender, ElbeRix.Controls.ListEditor.ListEditorControl.AddButtonClickEventArgs e)
        {
            // The list editor adds whatever control ends up in ControlToAdd, here an empty row
            // bound to the stored variable space.
            e.ControlToAdd = this.CreateNewConditionEditor();
        }

        #endregion

        /// <summary>
        /// Set only by Bind. Rows created before Bind runs are bound to null.
        /// </summary>
        public WorkflowVariableCollection VariableSpace { get; private set; }

        private SimplifiedRuleEditorControl CreateNewConditionEditor()
        {
            SimplifiedRuleEditorControl item = new SimplifiedRuleEditorControl();
            // default(SimplifiedRule) is null, because the 'as' cast in Bind shows it is a
            // reference type, so the row takes its empty-rule path.
            item.Bind(this.VariableSpace, default(SimplifiedRule));
            return item;
        }

        /// <summary> Synchronizes the control's height with the bottom of the rule list editor. </summary>
        private void ruleEditorControl_Resize(object sender, EventArgs e)
        {
            this.Height = this.ruleListEditor.Top + this.ruleListEditor.Height;
        }

        /// <summary>Removes all but one condition from the condition list when the "None of the other routes are taken" option is chosen.</summary>
        private void conditionRelationCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 3 is the fourth combo item, "None of the other routes are taken", which has no
            // entry in comboRelations. The list is reset to one empty row and disabled.
            // SuspendLayout and ResumeLayout batch the clear and the add into a single layout
            // pass.
            if (this.conditionRelationCombo.SelectedIndex == 3)
            {
                this.ruleListEditor.SuspendLayout();
                this.ruleListEditor.Controls.Clear();
                this.ruleListEditor.Controls.Add(this.CreateNewConditionEditor());
                this.ruleListEditor.Enabled = false;
                this.ruleListEditor.ResumeLayout();
            }
            else
            {
                // Choosing another relation only re-enables the list. The single empty row left by
                // index 3 stays.
                this.ruleListEditor.Enabled = true;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// label1 and label2 are locals, so no other member can reach them. The first three combo
        /// items must stay in the same order as comboRelations, and
        /// conditionRelationCombo_SelectedIndexChanged checks the fourth item by its index, 3.
        /// </summary>
        private void InitializeComponent()
        {
this.targetStepLabel = new System.Windows.Forms.Label();
this.conditionRelationCombo = new System.Windows.Forms.ComboBox();
this.labelTextBox = new System.Windows.Forms.TextBox();
this.clDataSetWarningLabel = new System.Windows.Forms.Label();
this.ruleListEditor = new ElbeRix.Controls.ListEditor.ListEditorControl();
var label1 = new System.Windows.Forms.Label();
var label2 = new System.Windows.Forms.Label();
this.SuspendLayout();
// 
// label1
// 
label1.AutoSize = true;
label1.Location = new System.Drawing.Point(28, 11);
label1.Name = "label1";
label1.Size = new System.Drawing.Size(64, 13);
label1.TabIndex = 0;
label1.Text = "Route label:";
label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
// 
// label2
// 
label2.AutoSize = true;
label2.Location = new System.Drawing.Point(3, 38);
label2.Name = "label2";
label2.Size = new System.Drawing.Size(89, 13);
label2.TabIndex = 6;
label2.Text = "Take this route if:";
label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
// 
// targetStepLabel
// 
this.targetStepLabel.AutoSize = true;
this.targetStepLabel.Location = new System.Drawing.Point(315, 12);
this.targetStepLabel.Name = "targetStepLabel";
this.targetStepLabel.Size = new System.Drawing.Size(61, 13);
this.targetStepLabel.TabIndex = 2;
this.targetStepLabel.Text = "Target step";
// 
// conditionRelationCombo
// 
this.conditionRelationCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
this.conditionRelationCombo.FormattingEnabled = true;
this.conditionRelationCombo.Items.AddRange(new object[] {
            "Any of these conditions are met:",
            "All of these conditions are met:",
            "None of these conditions are met:",
            "None of the other routes are taken"});
this.conditionRelationCombo.Location = new System.Drawing.Point(98, 35);
this.conditionRelationCombo.Name = "conditionRelationCombo";
this.conditionRelationCombo.Size = new System.Drawing.Size(211, 21);
this.conditionRelationCombo.TabIndex = 4;
this.conditionRelationCombo.SelectedIndexChanged += new System.EventHandler(this.conditionRelationCombo_SelectedIndexChanged);
// 
// labelTextBox
// 
this.labelTextBox.Location = new System.Drawing.Point(98, 9);
this.labelTextBox.Name = "labelTextBox";
this.labelTextBox.Size = new System.Drawing.Size(211, 20);
this.labelTextBox.TabIndex = 5;
// 
// clDataSetWarningLabel
// 
this.clDataSetWarningLabel.AutoSize = true;
this.clDataSetWarningLabel.Location = new System.Drawing.Point(3, 63);
this.clDataSetWarningLabel.Name = "clDataSetWarningLabel";
this.clDataSetWarningLabel.Size = new System.Drawing.Size(0, 13);
this.clDataSetWarningLabel.TabIndex = 7;
// 
// ruleListEditor
// 
this.ruleListEditor.Border = false;
this.ruleListEditor.BorderColor = System.Drawing.Color.Black;
this.ruleListEditor.Dock = System.Windows.Forms.DockStyle.Bottom;
this.ruleListEditor.Location = new System.Drawing.Point(0, 62);
this.ruleListEditor.Name = "ruleListEditor";
this.ruleListEditor.Size = new System.Drawing.Size(417, 27);
this.ruleListEditor.TabIndex = 3;
// 
// PathEditorControl
// 
this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
this.BackColor = System.Drawing.SystemColors.Control;
this.Controls.Add(this.clDataSetWarningLabel);
this.Controls.Add(label2);
this.Controls.Add(this.labelTextBox);
this.Controls.Add(this.conditionRelationCombo);
this.Controls.Add(this.ruleListEditor);
this.Controls.Add(this.targetStepLabel);
this.Controls.Add(label1);
this.Name = "PathEditorControl";
this.Size = new System.Drawing.Size(417, 89);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
