/*
 * Dialog for choosing how a workflow starts: with no parameters, with a parameter type expression
 * typed in a code editor, or from an inbox item. Bind creates the inbox editor on top of the code
 * editor panel and picks the start mode from the given configuration. Changing the combo selection
 * shows the matching editor, and GetConfiguration reads back only the chosen mode's part. Bind
 * must run before the dialog is used, because the combo's selection handler uses the inbox editor
 * that Bind creates. The Edit button returns Retry, and the dialog then closes only after a
 * start-edit from the task editor succeeds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.Forms
{
	public partial class InitialStepEditorForm : Form, IEditableEditorForm
	{
		private InboxItemEditorControl inboxEditor;
		private SciCodeEditorControl   contractEditor;
		/// <summary>
		/// Set by Bind; it keeps the combo disabled in SetEditable even when the form is editable.
		/// </summary>
		private bool isComponentStep;

		/// <summary>
		/// These indices follow the combo item order; inbox is last, so removing it leaves the
		/// other two indices unchanged.
		/// </summary>
		private const int NoParametersIndex = 0;
		private const int WithParametersIndex = 1;
		private const int InboxIndex = 2;
		public InitialStepEditorForm()
		{
			InitializeComponent();
			if (!DesignMode)
			{
				// Created only at runtime, so the designer never hosts the code editor.
				contractEditor      = new SciCodeEditorControl { Dock = DockStyle.Fill };
				codeEditorPanel.Controls.Add(contractEditor);
			}
		}

		public void SetEditable(bool isEditable)
		{
			startMethodCombo.Enabled = isEditable && !isComponentStep;
			// Edit appears only when the form is read-only and the feature flag is on; it shares
			// the OK button's position.
			editButton.Visible = !isEditable && ElbeRix.Coding.FeatureFlags.FeatureSet.Local.HasFeature(ElbeRix.Coding.FeatureFlags.FlowFeature.EditInTaskEditor);
			editorPanel.Enabled = isEditable;
			okButton.Enabled = isEditable;
		}

		public void Bind(InitialStepConfiguration config, string defaultLanguageCode, IEnumerable<string> languageCodes, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, bool isComponent, bool allowSeedTable, bool isOfflineCapableLane, TranslationContainer translationContainer)
		{
			inboxEditor = new InboxItemEditorControl();
			// Copies the code panel's bounds and anchoring so both editors occupy the same area
			// and only visibility decides which one shows.
			inboxEditor.Location = codeEditorPanel.Location;
			inboxEditor.Size = codeEditorPanel.Size;
			inboxEditor.Anchor = codeEditorPanel.Anchor;
			inboxEditor.Visible = false;
			editorPanel.Controls.Add(inboxEditor);

			var defaultInbox = new InboxItemConfiguration
			{
				TitleTemplate = new DesignerLocalizedString(),
				DescriptionTemplate = new DesignerLocalizedString(),
				ImportanceExpression = "",
				TimestampExpression = ""
			};
			// The empty default is used when the configuration has no inbox item, so switching to
			// inbox mode starts from blank templates.
			inboxEditor.Bind(variableSpace, modules, config.InboxItemConfiguration ?? defaultInbox, defaultLanguageCode, languageCodes, translationContainer);
			
			if (!allowSeedTable)
			{
				// After this removal the combo can never reach InboxIndex.
				startMethodCombo.Items.RemoveAt(InboxIndex);
			}

			isComponentStep = isComponent;
			if (isComponent)
			{
				// Index 1 is WithParametersIndex: components always start with parameters, and the
				// combo is locked.
				startMethodCombo.SelectedIndex = 1;
				startMethodCombo.Enabled = false;
				contractEditor.Bind(config.ParameterTypeExpression, SciCodeEditorControl.CodeTypes.TypeExpression, EmptyVariableSpace.Instance, (mod) => mod, Tau.Unknown);
			}
			else
			{
				// Inbox takes priority over a parameter expression. With both set but
				// allowSeedTable false, the result is WithParameters.
				if (config.InboxItemConfiguration != null && allowSeedTable)
				{
					startMethodCombo.SelectedIndex = InboxIndex;
				}
				else if (config.ParameterTypeExpression != null)
				{
					startMethodCombo.SelectedIndex = WithParametersIndex;
				}
				else
				{
					startMethodCombo.SelectedIndex = NoParametersIndex;
				}

				// A null expression becomes an empty braces skeleton, so switching to With
				// Parameters shows a template.
				contractEditor.Bind(config.ParameterTypeExpression ?? "{\r\n    \r\n}", SciCodeEditorControl.CodeTypes.TypeExpression, EmptyVariableSpace.Instance, (mod) => mod, Tau.Unknown);
			}
		}

		/// <summary>
		/// Only the selected mode's field is filled and the other is null; any index other than 0
		/// or 1 falls through to the inbox result.
		/// </summary>
		public InitialStepConfiguration GetConfiguration()
		{
			if (startMethodCombo.SelectedIndex == NoParametersIndex)
			{
				return new InitialStepConfiguration
				{
					ParameterTypeExpression = null,
					InboxItemConfiguration = null
				};
			}
			if (startMethodCombo.SelectedIndex == WithParametersIndex)
			{
				return new InitialStepConfiguration
				{
					ParameterTypeExpression = contractEditor.Text,
					InboxItemConfiguration = null
				};
			}

			return new InitialStepConfiguration
			{
				ParameterTypeExpression = null,
				InboxItemConfiguration = inboxEditor.GetConfiguration()
			};
		}

		private void InitialStepEditorForm_OnLoad(object sender, EventArgs e)
		{
			this.Reposition();

			// Subscribing only when owned by the canvas dockable lets later edit-status changes
			// update this form; OnClosed removes the handler.
			if (Owner is FlowCanvasDockable flowCanvasDockable)
			{
				editButton.Enabled = flowCanvasDockable.IsEditableFromTaskEditor();
				flowCanvasDockable.EditStatusChanged += FlowCanvasDockableOnEditStatusChanged;
			}
		}

		private void FlowCanvasDockableOnEditStatusChanged(object sender, bool value)
		{
			SetEditable(value);
		}

		protected override void OnClosed(EventArgs e)
		{
			if (Owner is FlowCanvasDockable flowCanvasDockable)
			{
				flowCanvasDockable.EditStatusChanged -= FlowCanvasDockableOnEditStatusChanged;
			}
		}

		private async void InitialStepEditorForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.Retry) //edit clicked
			{
				if (!(Owner is FlowCanvasDockable flowCanvasDockable))
				{
					return;
				}

				// Cancel is set before awaiting so the form stays open while the start-edit runs.
				e.Cancel = true;
				StartEditResult result = await FormStartEditService.PerformStartEditFromTaskEditor(this, flowCanvasDockable);
				e.Cancel = result != StartEditResult.Success;
			}
			else if (DialogResult == DialogResult.None)
			{
				// None is set by OkButtonOnClick on failed validation and keeps the dialog open.
				e.Cancel = true;
			}
		}

		private void OkButtonOnClick(object sender, EventArgs e)
		{
			if (!ValidateOutput())
			{
				DialogResult = DialogResult.None;
			}
		}

		private bool ValidateOutput()
		{
			return true;
		}

		private void startMethodCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Without Parameters hides both editors.
			codeEditorPanel.Visible = startMethodCombo.SelectedIndex == WithParametersIndex;
			inboxEditor.Visible = startMethodCombo.SelectedIndex == InboxIndex;
		}
	}
}
