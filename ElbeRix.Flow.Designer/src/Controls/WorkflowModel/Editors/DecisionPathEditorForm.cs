/*
 * Edits a decision route through a label text box, a relation combo offering every RuleRelation
 * value, and a panel of DecisionRouteRowControl rows. The base form's button panel also hosts the
 * two add buttons. Bind stores the variable space and modules, fills the label and relation, and
 * adds one row per existing rule; rows added later with the buttons are bound to those same stored
 * values, so Bind should run first. RouteText and RuleCollection read the state back, with rules
 * in panel order. OK follows the editable flag and every row's IsAcceptable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Rules;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits a route leaving a decision step: its label and the rules that choose it, joined by
    /// the chosen relation. OK is available only while every rule is acceptable and the form is
    /// editable.
    /// </summary>
    public class DecisionPathEditorForm : ConfigurationGridForm
    {
        private readonly TextBox routeTextBox = new TextBox { Dock = DockStyle.Fill };
        private readonly ComboBox relationCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Right, Width = 80 };
        private readonly FlowLayoutPanel rulesPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, BorderStyle = BorderStyle.FixedSingle };
        private readonly Button addRuleButton = new Button { Text = "Add rule", Size = new Size(90, 23) };
        private readonly Button addScriptRuleButton = new Button { Text = "Add script rule", Size = new Size(110, 23) };
        private IVariableSpace variableSpace;
        private IEnvironment<IModule<Symbol>> modules;
        private bool isEditable = true;

        public DecisionPathEditorForm()
        {
            Controls.Remove(propertyGrid);
            // Every enum value is offered; All stays selected unless Bind supplies a stored
            // relation.
            relationCombo.Items.AddRange(Enum.GetValues(typeof(FlowRuleCollection.RuleRelation)).Cast<object>().ToArray());
            relationCombo.SelectedItem = FlowRuleCollection.RuleRelation.All;

            var top = new Panel { Dock = DockStyle.Top, Height = 26 };
            // The combo is added last, so it is docked first on the right and the text box fills
            // the rest of the top strip.
            top.Controls.Add(routeTextBox);
            top.Controls.Add(relationCombo);
            // The button panel flows right to left, so these buttons land left of OK and Cancel,
            // with Add rule leftmost.
            buttonPanel.Controls.Add(addScriptRuleButton);
            buttonPanel.Controls.Add(addRuleButton);
            Controls.Add(rulesPanel);
            Controls.Add(top);
            // Bringing the rules panel to the front makes it dock last, filling the space between
            // the top strip and the buttons.
            rulesPanel.BringToFront();

            addRuleButton.Click += (s, e) => AddNewRow(FlowRuleType.Simplified);
            addScriptRuleButton.Click += (s, e) => AddNewRow(FlowRuleType.ScriptExpression);
            // Each row is kept 2 pixels narrower than the panel's client width, so rows follow the
            // panel as it is resized. ToList takes the rows before their widths change.
            rulesPanel.Resize += (s, e) => Rows.ToList().ForEach(r => r.Width = rulesPanel.ClientSize.Width - 2);
        }

        public string RouteText => routeTextBox.Text;

        public FlowRuleCollection RuleCollection => new FlowRuleCollection
        {
            Relation = (FlowRuleCollection.RuleRelation)relationCombo.SelectedItem,
            Rules = Rows.Select(r => r.Rule).ToList()
        };

        private IEnumerable<DecisionRouteRowControl> Rows => rulesPanel.Controls.OfType<DecisionRouteRowControl>();

        public void Bind(IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, string routeText, FlowRuleCollection rulesOrNull, ImageItem targetStep)
        {
            this.variableSpace = variableSpace;
            this.modules = modules;
            routeTextBox.Text = routeText ?? string.Empty;
            // With no rules object, the relation stays at All and no rows are added; a null route
            // text is shown as empty.
            if (rulesOrNull != null)
            {
                relationCombo.SelectedItem = rulesOrNull.Relation;
                foreach (var rule in rulesOrNull.Rules)
                {
                    var row = new DecisionRouteRowControl();
                    row.BindExisting(variableSpace, modules, rule);
                    AddRow(row);
                }
            }
            UpdateOkButton();
        }

        private void AddNewRow(FlowRuleType type)
        {
            var row = new DecisionRouteRowControl();
            row.BindNew(variableSpace, modules, type);
            AddRow(row);
        }

        private void AddRow(DecisionRouteRowControl row)
        {
            // A 1-pixel bottom margin separates stacked rows, and the width matches the resize
            // handler.
            row.Margin = new Padding(0, 0, 0, 1);
            row.Width = rulesPanel.ClientSize.Width - 2;
            rulesPanel.Controls.Add(row);
            // Handlers are attached here for both loaded and newly added rows, so any row change
            // re-checks OK.
            row.AcceptableChanged += (s, e) => UpdateOkButton();
            // Re-checking after a row removes itself lets OK become enabled again when that row
            // was the unacceptable one.
            row.RemovedItself += (s, e) => UpdateOkButton();
            UpdateOkButton();
        }

        public override void SetEditable(bool isEditable)
        {
            this.isEditable = isEditable;
            // The route text is made read-only rather than disabled, so it can still be selected
            // and copied.
            routeTextBox.ReadOnly = !isEditable;
            relationCombo.Enabled = isEditable;
            rulesPanel.Enabled = isEditable;
            addRuleButton.Enabled = addScriptRuleButton.Enabled = isEditable;
            UpdateOkButton();
        }

        private void UpdateOkButton()
        {
            // All is true for an empty sequence, so an editable route with no rules can be
            // accepted.
            okButton.Enabled = isEditable && Rows.All(r => r.IsAcceptable);
        }
    }
}
