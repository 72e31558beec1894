/*
 * Edits an assertion: a relation chosen from the combo box, a vertical list of rule rows and a
 * localized error message. Bind stores the variable space and modules, and the add-rule menu items
 * later use them for new rows, so Bind has to run first. AssertionConfiguration builds its result
 * from the selected relation, the rows in panel order and the edited error text. Each row change
 * raises AcceptableChanged.
 */
using System;
using System.Drawing;

using System.Linq;
using System.Windows.Forms;

using Engine.Scripting2;
using Engine.Scripting2.Typing;

using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Rules;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.Controls {
	public partial class AssertionEditorControl : UserControl {
		private IVariableSpace variableSpace;
		private IEnvironment<IModule<Symbol>> modules;

		private DesignerLocalizedString errorText;

		public void Bind(IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules,
			AssertionConfiguration2 configOrNull, TranslationContainer trans) {
			this.variableSpace = variableSpace;
			this.modules = modules;
			// The editor works on a Clone of the configured message. When no configuration or
			// message is given, it starts from a new string over the single language list {"*"}.
			this.errorText = configOrNull?.ErrorMessage?.Clone() ?? new DesignerLocalizedString(new[]{"*"});

			this.errorMessageEditor.BindTwoWay(new string[]{}, this.errorText, variableSpace, modules, "");
			this.errorMessageEditor.WireEvents(trans);

			if (configOrNull != null) {
				this.relationCombo.SelectedItem = configOrNull.Rules.Relation;

				foreach (var rule in configOrNull.Rules.Rules) {
					var dr = new DecisionRouteRowControl();
					dr.BindExisting(variableSpace, modules, rule);
					AddRow(dr);
				}
			}
		}

		/// <summary>
		/// Every panel child must be a DecisionRouteRowControl, and only AddRow adds them. With no
		/// rows, All returns true.
		/// </summary>
		public bool IsAcceptable => this.panel.Controls.Cast<DecisionRouteRowControl>().All(c => c.IsAcceptable);

		public AssertionConfiguration2 AssertionConfiguration {
			get {
				if (!this.IsAcceptable) {
					throw new InvalidOperationException("The control is not in an acceptable state");
				}
				// Hands out the same errorText instance the editor is bound to, not a copy.
				return new AssertionConfiguration2 {
					Rules = new FlowRuleCollection {
						Relation = (FlowRuleCollection.RuleRelation)relationCombo.SelectedItem,
						Rules = panel.Controls.Cast<DecisionRouteRowControl>().Select(c => c.Rule).ToList()
					},
					ErrorMessage = this.errorText
				};
			}
		}

		public event EventHandler AcceptableChanged;
		private void OnAcceptableChanged() {
			if (this.AcceptableChanged != null) {
				this.AcceptableChanged(this, null);
			}
		}

		/// <summary>
		/// The row is sized to the panel's client width. The 1-pixel bottom margin lets the
		/// ControlDark panel show through as a separator line. A removed row also raises the event,
		/// since removing an invalid row can make the whole set acceptable.
		/// </summary>
		private void AddRow(DecisionRouteRowControl row) {
			row.Margin = new Padding(0, 0, 0, 1);
			row.Width = this.panel.ClientSize.Width;
			this.panel.Controls.Add(row);
			row.AcceptableChanged += (a, b) => OnAcceptableChanged();
			row.RemovedItself += (a, b) => OnAcceptableChanged();
			row.BackColor = SystemColors.Control;
			OnAcceptableChanged();
		}

		private void addRuleToolStripMenuItem_Click(object sender, EventArgs e) {
			var dr = new DecisionRouteRowControl();
			dr.BindNew(this.variableSpace, this.modules, FlowRuleType.Simplified);
			this.AddRow(dr);
		}

		private void addScriptRuleToolStripMenuItem_Click(object sender, EventArgs e) {
			var dr = new DecisionRouteRowControl();
			dr.BindNew(this.variableSpace, this.modules, FlowRuleType.ScriptExpression);
			this.AddRow(dr);
		}

		private void panel_Resize(object sender, EventArgs e) {
			foreach (DecisionRouteRowControl drrc in this.panel.Controls.Cast<Control>().OfType<DecisionRouteRowControl>()) {
				// Subtracts 2 for the FixedSingle border, so a 547-wide panel gives 545-wide rows.
				drrc.Width = this.panel.Width - 2;
			}
		}
	}
}
