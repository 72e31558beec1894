/*
 * Dialog for editing one user-step exit. Bind copies a configuration into the controls, and
 * Configuration builds a new one from their current values. SetEditable switches the inputs
 * between editable and read-only. While the owner is a FlowCanvasDockable, that canvas's
 * EditStatusChanged event calls SetEditable from load until close. Closing with the Edit button's
 * Retry result asks the canvas to start editing.
 */
using System;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.Forms
{
	public partial class UserStepExitEditorForm : Form, IEditableEditorForm
	{
		/// <summary>
		/// Working copy of the exit text, bound two-way to textEditor. Bind clones it so the passed
		/// configuration's text is not changed in place, and Configuration returns this copy.
		/// </summary>
		private DesignerLocalizedString text;

		public UserStepExitEditorForm()
		{
			InitializeComponent();
			ActiveControl = textEditor;

			conditionEditor.ConfigureStandardBehaviour();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// Shown only when the local feature set has this flag, but its Checked value is still
			// bound and read either way.
			alwaysEnabledCheckbox.Visible = FeatureSet.Local.HasFeature(FlowFeature.TasksCancelStepExitBehavior);
		}

		public void SetEditable(bool isEditable)
		{
			// Edit is offered only while the form is read-only and the freeze feature is on.
			editButton.Visible = !isEditable && FeatureSet.Local.HasFeature(FlowFeature.FreezeTaskEditing);

			textEditor.Enabled = isEditable;
			conditionEditor.IsEditable = isEditable;
			okButton.Enabled = isEditable;
			defaultExitCheckBox.Enabled = isEditable;
			alwaysEnabledCheckbox.Enabled = isEditable;
		}

		public void Bind(UserStepExitConfiguration configuration, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, TranslationContainer container)
		{
			// With no configuration or no text, it starts from a new string holding a single "*"
			// entry.
			text = configuration?.Text?.Clone() ?? new DesignerLocalizedString(["*"]);

			conditionEditor.ConfigureTokenizer(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance);
			conditionEditor.HasBorder = true;
			conditionEditor.Text = configuration?.Condition ?? "";
			// Priority defaults to 1. NumericUpDown throws if a stored value falls outside its
			// Minimum–Maximum range.
			priorityField.Value = configuration?.Priority ?? 1;
			defaultExitCheckBox.Checked = configuration?.IsDefault ?? false;
			alwaysEnabledCheckbox.Checked = configuration?.IsAlwaysEnabled ?? false;

			textEditor.WireEvents(container);
			textEditor.BindTwoWay([], text, variableSpace, modules);
		}

		/// <summary>
		/// Builds a new object on each read from the controls' current state.
		/// </summary>
		public UserStepExitConfiguration Configuration => new UserStepExitConfiguration
		{
			Text = text,
			Priority = Convert.ToInt32(priorityField.Value),
			Condition = conditionEditor.Text,
			IsDefault = defaultExitCheckBox.Checked,
			IsAlwaysEnabled = alwaysEnabledCheckbox.Checked
		};

		private async void UserStepExitEditorForm_OnClosing(object sender, FormClosingEventArgs e)
		{
			// Only the Edit button's Retry result is handled here; other results close normally.
			if (DialogResult == DialogResult.Retry)
			{
				var canvas = Owner as FlowCanvasDockable;
				if (canvas == null)
					return;

				// Set before the await because the closing logic resumes at the first await, so
				// this is what keeps the form open while the start-edit request runs.
				e.Cancel = true;
				e.Cancel = await FormStartEditService.PerformStartEditFromTaskEditor(this, canvas) != StartEditResult.Success;
			}
		}

		private void UserStepExitEditorForm_OnLoad(object sender, EventArgs e)
		{
			if (Owner is FlowCanvasDockable canvas)
			{
				editButton.Enabled = canvas.IsEditableFromTaskEditor();
				// Removed again in OnClosed.
				canvas.EditStatusChanged += FlowCanvasDockableOnEditStatusChanged;
			}
		}

		private void FlowCanvasDockableOnEditStatusChanged(object sender, bool value)
		{
			SetEditable(value);
		}

		protected override void OnClosed(EventArgs e)
		{
			if (Owner is FlowCanvasDockable canvas)
				canvas.EditStatusChanged -= FlowCanvasDockableOnEditStatusChanged;
		}
	}
}
