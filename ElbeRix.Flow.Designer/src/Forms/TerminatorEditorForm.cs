/*
 * Edits an end step's TerminateConfiguration in a property grid that is built by reflection over
 * the configuration object. Bind stores the configuration, the variable space and a callback that
 * returns the current output variables, then builds the grid adapter, so it must run before the
 * grid shows anything. The adapter swaps in two custom editors: a mapping sub-grid for
 * SerializableVariableMappingCollection properties and a workflow version picker for the
 * LinkedVersionIdentifier Guid. The adapter is rebuilt whenever the output variables or the linked
 * version change, so the grid reflects them. When the owner is a FlowCanvasDockable, its edit
 * status decides whether the form can be edited.
 */
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework.Util;
using Elberix.Flow.Studio.Common;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
	public class TerminatorEditorForm : Form, IEditableEditorForm
	{
		private IVariableSpace variableSpace;
		/// <summary>
		/// Invoked each time a mapping control is built, so mappings follow the output variables as
		/// they are at that moment rather than as they were at Bind.
		/// </summary>
		private Func<WorkflowVariableCollection> getOutputVariableCollectionFunc;
		private TerminateConfiguration config;
		private bool allowLinkedWorkflow;
		private IContainer components;
		private Button editButton;
		private Button okButton;
		private Button cancelButton;
		private Button showOuputStructureButton;
		private AmazingPropertyGrid propertyGrid;
		private FlowHelpProvider flowHelpProvider1;

		public TerminatorEditorForm()
		{
			InitializeComponent();
		}

		public TerminateConfiguration TerminateConfiguration => config;

		public Guid ObjectIdentifier { get; set; }
		/// <summary>
		/// Must be set before the output structure button is clicked, because the click handler
		/// throws when it is null.
		/// </summary>
		public Action ShowOutputEditorFormAction { get; set; }

		public void Bind(
			TerminateConfiguration config,
			IVariableSpace variableSpace,
			Func<WorkflowVariableCollection> getOutputVariableCollectionFunc,
			bool allowLinkedWorkflow)
		{
			this.allowLinkedWorkflow = allowLinkedWorkflow;
			this.config = config;
			this.variableSpace = variableSpace;
			this.getOutputVariableCollectionFunc = getOutputVariableCollectionFunc;

			propertyGrid.PropertyGridAdapter = CreateAdapter();
		}

		public void SetEditable(bool isEditable)
		{
			propertyGrid.Enabled = isEditable;
			okButton.Enabled = isEditable;
			// The edit button sits at the OK button's location, so in read-only mode Edit takes
			// its place, but only when the Cloud feature is present.
			editButton.Visible = !isEditable && FeatureSet.Local.HasFeature(FlowFeature.Cloud);
		}

		private void ShowOutputStructureButton_Click(object sender, EventArgs e)
		{
			if (ShowOutputEditorFormAction == null)
				throw new InvalidOperationException("Missing action for config output variables.");

			ShowOutputEditorFormAction();
			// The adapter is rebuilt after the output editor returns so that the mapping control
			// picks up added or removed output variables.
			propertyGrid.PropertyGridAdapter = CreateAdapter();
		}

		private ReflectingPropertyGridAdapter CreateAdapter()
		{
			var adapter = new ReflectingPropertyGridAdapter(config);
			// Runs for each property before it is displayed; any property matching neither case
			// keeps the grid's default editor.
			adapter.BeforeDisplayProperty += (s, e) =>
			{
				if (e.PropertyInfo.PropertyType == typeof(SerializableVariableMappingCollection))
					CreateVariableMappingControl(e, adapter);
				else if (e.PropertyInfo.PropertyType == typeof(Guid) && e.PropertyInfo.Name == "LinkedVersionIdentifier")
					CreateVersionPicker(e, adapter);
			};

			return adapter;
		}

		private void CreateVersionPicker(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e,
			ReflectingPropertyGridAdapter adapter)
		{
			var pickerControl = new SubTaskVersionPickerControl();
			pickerControl.ItemFlags = ServerContentPickerControl.ItemFlags.UserWorkflows | ServerContentPickerControl.ItemFlags.MachineWorkflows;
			// When linked workflows are not allowed, the picker still shows the bound value but
			// cannot be changed.
			pickerControl.Enabled = allowLinkedWorkflow;
			pickerControl.ProgressService = new ProgressService(this, 6);
			pickerControl.ValidNewTypes =
				Monads.Yield(ServerObjectType.ServerWorkflow).ToList();
			pickerControl.Bind(config, ObjectIdentifier);
			pickerControl.VersionChanged += (sender, args) =>
			{
				// Notifies the change first and then rebuilds the adapter, so the whole grid
				// redraws against the new version.
				adapter.NotifyPropertyValueChanged(e.PropertyInfo, e.Owner);
				propertyGrid.PropertyGridAdapter = CreateAdapter();
			};
			e.Control = pickerControl;
		}

		private void CreateVariableMappingControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e,
			ReflectingPropertyGridAdapter adapter)
		{
			// Must run before the property is read, so the sub-grid shows mappings already updated
			// to the current output variables.
			SyncVariableMappingsWithOutputVariables();

			// A null collection falls back to an empty one, so the sub-grid still renders with no
			// rows.
			var variableMappings = ((SerializableVariableMappingCollection)e.PropertyInfo.GetValue(config))?.VariableMappingCollection ?? new VariableMappingCollection();

			e.SubAdapter = new VariableMappingAdapter(variableMappings, new WorkflowVariableCollection(variableSpace))
			{
				IsExpanded = true
			};
		}

		private void SyncVariableMappingsWithOutputVariables()
		{
			WorkflowVariableCollection workflowVariableCollection = getOutputVariableCollectionFunc();
			config.UpdateOutputWorkflowVariableMappings(workflowVariableCollection);
		}

		private void TerminatorEditorForm_OnLoad(object sender, EventArgs e)
		{
			var canvasDockable = Owner as FlowCanvasDockable;
			if (canvasDockable != null)
			{
				// This subscription keeps the form in step with later edit status changes and is
				// removed in OnClosed.
				editButton.Enabled = canvasDockable.IsEditableFromTaskEditor();
				canvasDockable.EditStatusChanged += FlowCanvasDockableOnEditStatusChanged;
			}
		}

		private void FlowCanvasDockableOnEditStatusChanged(object sender, bool value)
		{
			SetEditable(value);
		}

		protected override void OnClosed(EventArgs e)
		{
			var canvasDockable = Owner as FlowCanvasDockable;
			if (canvasDockable != null)
			{
				canvasDockable.EditStatusChanged -= FlowCanvasDockableOnEditStatusChanged;
			}
		}

		private async void TerminatorEditorForm_OnClosing(object sender, FormClosingEventArgs e)
		{
			// Retry is the DialogResult of the edit button, so only that button takes this path;
			// other results close normally.
			if (DialogResult == DialogResult.Retry)
			{
				var canvasDockable = Owner as FlowCanvasDockable;
				if (canvasDockable == null)
					return;

				// The close is cancelled before the await because WinForms reads e.Cancel when the
				// handler returns at its first await.
				e.Cancel = true;
				var result = await FormStartEditService.PerformStartEditFromTaskEditor(this, canvasDockable);
				e.Cancel = result != StartEditResult.Success;
			}
		}

		private void TerminatorEditorForm_Activated(object sender, EventArgs e)
		{
			FlowCanvasDockable canvasDockable = Owner as FlowCanvasDockable;
			if (canvasDockable != null)
			{
				// Edit state is re-read on every activation because the canvas may have changed it
				// while another window had focus.
				SetEditable(canvasDockable.WorkflowEditor.IsEditable);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.editButton = new Button();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.showOuputStructureButton = new Button();
			this.propertyGrid = new AmazingPropertyGrid();
			this.flowHelpProvider1 = new FlowHelpProvider();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.okButton.Location = new Point(276, 246);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// editButton
			// 
			this.editButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.editButton.DialogResult = DialogResult.Retry;
			this.editButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.editButton.Location = new Point(276, 246);
			this.editButton.Name = "editButton";
			this.editButton.Size = new Size(75, 23);
			this.editButton.TabIndex = 3;
			this.editButton.Text = "Edit";
			this.editButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.cancelButton.Location = new Point(357, 246);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// showOuputStructureButton
			// 
			this.showOuputStructureButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.showOuputStructureButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.showOuputStructureButton.Location = new Point(276, 12);
			this.showOuputStructureButton.Name = "showOuputStructureButton";
			this.showOuputStructureButton.Size = new Size(156, 23);
			this.showOuputStructureButton.TabIndex = 5;
			this.showOuputStructureButton.Text = "Edit Output Variables";
			this.showOuputStructureButton.UseVisualStyleBackColor = true;
			this.showOuputStructureButton.Click += ShowOutputStructureButton_Click;
			// 
			// propertyGrid
			// 
			this.propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.propertyGrid.AutoScroll = true;
			this.propertyGrid.BorderStyle = BorderStyle.FixedSingle;
			this.propertyGrid.FlowDirection = FlowDirection.TopDown;
			this.propertyGrid.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.propertyGrid.Location = new Point(12, 41);
			this.propertyGrid.MinLabelWidth = 80;
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.PropertyGridAdapter = null;
			this.propertyGrid.Size = new Size(420, 199);
			this.propertyGrid.TabIndex = 6;
			this.propertyGrid.WrapContents = false;
			// 
			// TerminatorEditorForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(444, 281);
			this.Controls.Add(this.propertyGrid);
			this.Controls.Add(this.showOuputStructureButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.editButton);
			this.Controls.Add(this.okButton);
			this.flowHelpProvider1.SetHelpKeyword(this, "flow-studio/applications/workflow/end-step");
			this.flowHelpProvider1.SetShowHelp(this, true);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TerminatorEditorForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "End Step Editor";
			this.Load += TerminatorEditorForm_OnLoad;
			this.Activated += TerminatorEditorForm_Activated;
			this.FormClosing += TerminatorEditorForm_OnClosing;
			this.ResumeLayout(false);
		}
	}
}
