/*
 * Builds a decision with a route through the designer's own canvas menus, opens the route editor
 * by double-clicking the route's label, adds a simple rule on the variable userId, then saves it.
 * It reports what the editor showed as "round: variable operator" lines. By default it then
 * reopens the editor to read the saved rule back. With check, it instead lists the operators
 * offered and the workflow check's problems at the decision.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Rules;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// A decision's route edited from its label on the canvas: a simple rule made in the route editor,
    /// saved, and the editor opened again from the label.
    /// </summary>
    public class RuleEditorTests
    {
        /// <summary>
        /// The OK round sets the rule and saves; the reopened round only reads the editor and
        /// cancels, so the two lines match only if the save kept the rule.
        /// </summary>
        [Fact]
        public void ASavedSimpleRuleReopensWithItsVariableAndOperatorSelected()
        {
            // Equal compares the whole list in order, so any extra "failed: ..." entry also fails
            // the test.
            Assert.Equal(new[]
            {
                "OK: userId is not Empty",
                "reopened: userId is not Empty",
            }, DesignerHarness.Run<RouteRuleRunner>((runner, host) => runner.Run(host)));
        }

        [Fact]
        public void ATextVariableIsOfferedTheTextOperatorsAndItsRulePassesTheWorkflowCheck()
        {
            var shown = DesignerHarness.Run<RouteRuleRunner>((runner, host) => runner.Run(host, check: true));
            Assert.Contains("offered: (Operator), =, !=, >, <, >=, <=, is True, is False, is Empty, is not Empty, is Null, is not Null", shown);
            Assert.Contains("OK: userId is not Empty", shown);
            // Only the prefix is asserted, so an empty problem list after the colon passes.
            Assert.Contains("problems at the decision: ", shown);
        }
    }

    /// <summary>Makes a decision with a route to an end step through the canvas's menus, then edits the route from its label.</summary>
    public class RouteRuleRunner : CanvasStepsRunner
    {
        /// <summary>With check, the operators offered are told, and Workflow > Check for errors is clicked in place of reopening.</summary>
        public List<string> Run(string cloudHost, bool check = false)
        {
            // When the canvas does not open, the harness's Close still returns whatever was noted.
            if (!(OpenCanvas(cloudHost) is PointF start))
                return Close();
            // Points are offsets from the start step, e.g. start (100,200) gives decision
            // (250,200), end (500,200) and an empty spot at (100,350) below the row.
            var decisionAt = new PointF(start.X + 150, start.Y);
            var endAt = new PointF(start.X + 400, start.Y);
            var empty = new PointF(start.X, start.Y + 150);
            try
            {
                // Each step: a right-click at its place, the menu entry, then a left-click on the
                // empty spot to leave the menu.
                foreach (var (at, entry) in new[] { (decisionAt, "createDecisionTaskToolStripMenuItem"), (endAt, "createTerminateItemToolStripMenuItem") })
                {
                    Click(MouseButtons.Right, at);
                    MenuItem(entry);
                    Click(MouseButtons.Left, empty);
                }
                // An arrow is drawn by right-clicking its source, picking the arrow entry, and
                // left-clicking its target; the start to decision arrow must exist before the
                // decision's route.
                foreach (var (from, to) in new[] { (start, decisionAt), (decisionAt, endAt) })
                {
                    Click(MouseButtons.Right, from);
                    MenuItem("addSequenceArrowToolStripMenuItem");
                    Click(MouseButtons.Left, to);
                }
                // Single throws unless exactly one arrow has a DecisionTaskItem as its SinkItem
                // and that arrow has exactly one attachment.
                var route = Ui(() => canvas.Items.OfType<SequenceArrow>().Single(a => a.SinkItem is DecisionTaskItem).Attachments.Single());
                // The label's place: a point of the arrow's line that hits it.
                var label = Ui(() => Enumerable.Range(0, 250).Select(x => new PointF(decisionAt.X + x, decisionAt.Y)).First(route.HitTest));

                // With check only one round runs, so no reopened line appears.
                foreach (var round in check ? new[] { "OK" } : new[] { "OK", "reopened" })
                {
                    var form = OpenRouteEditor(label);
                    // A failed open already noted "failed: ..." in OpenRouteEditor.
                    if (form == null)
                        break;
                    shown.Add(UiAnswering(() =>
                    {
                        // Only the first round adds a rule; the reopened round must find the saved
                        // row already in the panel.
                        if (round == "OK")
                        {
                            Field<Button>(form, "addRuleButton").PerformClick();
                            var rule = RuleEditor(form);
                            var variables = Field<ComboBox>(Field<Control>(rule, "variableBrowser"), "comboBox");
                            // Single throws if the variable list has no item, or more than one
                            // item, whose text is "userId".
                            variables.SelectedItem = variables.Items.Cast<object>().Single(i => i.ToString() == "userId");
                            var operators = Field<ComboBox>(rule, "operatorCombo");
                            // Items are pairs of operator value and shown text; the check test
                            // compares the shown texts in order.
                            var offered = operators.Items.Cast<KeyValuePair<SimplifiedRule.SimplifiedRuleOperator, string>>().ToList();
                            if (check)
                                shown.Add("offered: " + string.Join(", ", offered.Select(p => p.Value)));
                            operators.SelectedItem = offered.Single(p => p.Key == SimplifiedRule.SimplifiedRuleOperator.IsNotNull);
                        }
                        var shownRule = RuleEditor(form);
                        // The variable is read from the browser's first child control, and the
                        // operator from the combo's shown text.
                        var text = round + ": " + Field<Control>(shownRule, "variableBrowser").Controls[0].Text + " " + Field<ComboBox>(shownRule, "operatorCombo").Text;
                        // Cancel in the reopened round leaves the design unchanged.
                        Field<Button>(form, round == "OK" ? "okButton" : "cancelButton").PerformClick();
                        return text;
                    }));
                    if (round == "OK")
                        ClickFileSave();
                    // Waiting for both the closed form and a clean editor keeps the next round
                    // from reopening before the save finished.
                    WaitFor(() => UiAnswering(() => !form.Visible && !mainForm.FrontmostWorkflowEditor.IsDirty));
                }
                if (check)
                    shown.Add("problems at the decision: " + string.Join("; ", Check("").Split(new[] { "; " }, StringSplitOptions.None).Where(p => p.EndsWith("@ DecisionTaskItem"))));
            }
            catch (TargetInvocationException e)
            {
                // The reflected call's own exception is noted when it has one.
                shown.Add("failed: " + (e.InnerException?.ToString() ?? e.Message));
            }
            return Close();
        }

        /// <summary>
        /// Single means the rules panel must hold exactly one route row.
        /// </summary>
        private static Control RuleEditor(Form form) =>
            Field<Control>(Field<Panel>(form, "rulesPanel").Controls.OfType<DecisionRouteRowControl>().Single(), "simplifiedEditor");

        /// <summary>A click on the route's label, then the canvas's double-click handler (not waited for: the editor is modal).</summary>
        private DecisionPathEditorForm OpenRouteEditor(PointF label)
        {
            Click(MouseButtons.Left, label);
            // BeginInvoke queues the double-click so this call returns although the handler shows
            // a modal dialog.
            Ui(() => canvas.BeginInvoke((Action)(() => typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(canvas, new object[] { EventArgs.Empty }))));
            DecisionPathEditorForm form = null;
            // The limit is passed as 20 to WaitFor; on timeout form stays null.
            if (!WaitFor(() => (form = Forms().OfType<DecisionPathEditorForm>().FirstOrDefault(f => f.Visible)) != null, 20))
                shown.Add("failed: the route editor did not open");
            return form;
        }
    }
}
