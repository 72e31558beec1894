/*
 * Edits a DependentVersionConfiguration for an included workflow step in a property grid. Bind
 * stores the configuration and builds a reflecting adapter whose BeforeDisplayProperty handler
 * swaps in custom controls for the output record, the version picker and the variable mappings.
 * Choosing another version rebuilds the adapter, so the mappings are regenerated from the current
 * start parameters. When the owner is a FlowCanvasDockable, its edit status controls whether the
 * form is editable. The Edit button closes with Retry, which starts an edit before closing, and
 * every completed close saves the window size and location to settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.Variable;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework.DependencyInjection;

namespace ElbeRix.Flow.Designer.Forms
{
   public partial class IncludedWorkflowStepEditorForm : ValidationForm, IRealignableForm, IEditableEditorForm
   {
      /// <summary>
      /// Raised with Configuration.VersionIdentifier when the version picker's open button is used.
      /// </summary>
      public event EventHandler<Guid> OpenVersion;
      public Guid ObjectIdentifier { get; set; }
      public IVariableSpace VariableSpace { get; set; }

      /// <summary>
      /// Not null after Bind. The grid edits this object in place, so callers read the edited
      /// values from here.
      /// </summary>
      public DependentVersionConfiguration Configuration { get; private set; }

      /// <summary>
      /// Read each time the version picker is created, so it must be set before the grid shows that
      /// property.
      /// </summary>
      public bool AllowMachineWorkflows { get; set; }
      public IncludedWorkflowStepEditorForm()
      {
         InitializeComponent();

         okButton.Click += OkButtonOnClick;
      }

      private void OkButtonOnClick(object sender, EventArgs e)
      {
         OkButtonClicked(sender, e);
      }

      private void IncludedWorkflowStepEditorForm_OnLoad(object sender, EventArgs e)
      {
         // Announces this form to the resolved message handler as a newly created realignable
         // form.
         var handler = NcDependencyResolver.Instance.Resolve<IMessageHandler<IRealignableForm>>();
         handler.Publish(new Message<IRealignableForm>(this, MessageChangeType.Create));

         // Only the size is restored here. The stored location is exposed through
         // FormLocationPoint.
         ClientSize = Properties.Settings.Default.IncludedWorkflowStepWindowSize;

         if (Owner is FlowCanvasDockable ownerDockable)
         {
            editButton.Enabled = ownerDockable.IsEditableFromTaskEditor();
            // Removed again in OnClosed, so that the dockable stops calling into a closed form.
            ownerDockable.EditStatusChanged += FlowCanvasDockableOnEditStatusChanged;
         }
      }

      private void FlowCanvasDockableOnEditStatusChanged(object sender, bool value)
      {
         SetEditable(value);
      }

      protected override void OnClosed(EventArgs e)
      {
         if (Owner is FlowCanvasDockable ownerDockable)
         {
            ownerDockable.EditStatusChanged -= FlowCanvasDockableOnEditStatusChanged;
         }
      }

      private async void IncludedWorkflowStepEditorForm_OnFormClosing(object sender, FormClosingEventArgs e)
      {
         // Retry comes from the Edit button. The close is cancelled before the await, so the form
         // stays open while the start-edit request runs.
         if (DialogResult == DialogResult.Retry)
         {
            if (Owner is not FlowCanvasDockable ownerDockable) return;
            e.Cancel = true;
            var editStatus = await FormStartEditService.PerformStartEditFromTaskEditor(this, ownerDockable);
            e.Cancel = editStatus != StartEditResult.Success;
            // Only a successful start edit goes on to save the window geometry.
            if (editStatus != StartEditResult.Success) return;
         }
         
         // Skips the settings write when neither the size nor the location has changed since the
         // last save.
         if(Properties.Settings.Default.IncludedWorkflowStepWindowSize == ClientSize
            && Properties.Settings.Default.IncludedWorkflowStepLocation == Location)
            return;
         Properties.Settings.Default.IncludedWorkflowStepWindowSize = ClientSize;
         Properties.Settings.Default.IncludedWorkflowStepLocation = Location;
         Properties.Settings.Default.Save();
      }

      public void SetEditable(bool isEditable)
      {
         propertyGrid.Enabled = isEditable;
         // For example, when isEditable is false and the feature is on, the grid and OK are
         // disabled and Edit is shown. When isEditable is true, Edit is hidden.
         editButton.Visible = !isEditable &&
                              FeatureSet.Local.HasFeature(FlowFeature.EditTaskFromWorkflowStudio);
         okButton.Enabled = isEditable;
      }

      public void Bind(DependentVersionConfiguration config)
      {
         // A null config becomes an empty configuration, so later members can dereference
         // Configuration.
         Configuration = config ?? new DependentVersionConfiguration();

         propertyGrid.PropertyGridAdapter = CreateAdapter();
      }

      private ReflectingPropertyGridAdapter CreateAdapter()
      {
         var adapter = new ReflectingPropertyGridAdapter(Configuration);

         // Chooses a control by property type and name: a string named OutputRecord, a Guid named
         // VersionIdentifier, or any SerializableVariableMappingCollection. Other properties are
         // left as the event supplied them.
         adapter.BeforeDisplayProperty += (s, e) =>
         {
            if (e.PropertyInfo.PropertyType == typeof(string)
                && e.PropertyInfo.Name == "OutputRecord")
            {
               CreateRecordVarialeNameTextBox(e, adapter);
            }

            else if (e.PropertyInfo.PropertyType == typeof(Guid)
                     && e.PropertyInfo.Name == "VersionIdentifier")
            {
               CreateVersionPicker(e, adapter);
            }

            else if (e.PropertyInfo.PropertyType == typeof(SerializableVariableMappingCollection))
            {
               CreateVariableMappingControl(e);
            }
         };
         return adapter;
      }

      private void CreateRecordVarialeNameTextBox(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e,
         ReflectingPropertyGridAdapter adapter)
      {
         var textbox = new VariableNameTextBox();
         textbox.TextChanged += (a, b) =>
         {
            // Each text change writes straight into the owning object and notifies the adapter.
            e.PropertyInfo.SetValue(e.Owner, textbox.Text);
            adapter.NotifyPropertyValueChanged(e.PropertyInfo, e.Owner);
         };
         textbox.Text = Configuration.OutputRecord;
         textbox.VariableType = WorkflowVariable.VariableType.Record;
         e.Control = textbox;
      }

      private void CreateVersionPicker(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e,
         ReflectingPropertyGridAdapter adapter)
      {
         var editor = new SubTaskVersionPickerControl
         {
            ProgressService = new Elberix.Flow.Studio.Common.ProgressService(this, 6),
            ValidNewTypes = new List<ServerObjectType> { ServerObjectType.WorkflowVersion },
            ShowOpenButton = true
         };
         editor.OpenWorkflow += Editor_OpenWorkflow;
         if (AllowMachineWorkflows)
         {
            editor.ValidNewTypes.Add(ServerObjectType.MachineVersion);
            editor.ItemFlags = ServerContentPickerControl.ItemFlags.Fragments |
                               ServerContentPickerControl.ItemFlags.MachineWorkflows;
         }

         editor.Bind(Configuration, ObjectIdentifier);

         // Rebuilding the whole adapter makes CreateVariableMappingControl run again against the
         // updated Configuration.
         editor.VersionChanged += (sender, args) =>
         {
            adapter.NotifyPropertyValueChanged(e.PropertyInfo, e.Owner);
            propertyGrid.PropertyGridAdapter = CreateAdapter();
         };
         e.Control = editor;
      }

      private void CreateVariableMappingControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e)
      {
         var includedEditorForm = Configuration;
         // The source collection is fixed here, before VariableMappings is reassigned below. The
         // Select runs lazily on each lookup over that old collection.
         var namesAndNewVars = (includedEditorForm.VariableMappings?.VariableMappingCollection ?? Enumerable.Empty<VariableMapping>()).Select(
            m => new { Name = m.VariableName, Expression = m.MappingExpression });


         // Creates one mapping per start parameter. There are none when StartParameters is null.
         includedEditorForm.VariableMappings =
            new SerializableVariableMappingCollection(new VariableMappingCollection(
               includedEditorForm.StartParameters?.WorkflowVariableCollection
                  .Select(VariableMapping.FromWorkflowVariable) ?? Enumerable.Empty<VariableMapping>()));

         // Matches by variable name, and the first match wins. For example, with old mappings
         // a→"x+1" and b→"2" and start parameters a and c, a keeps "x+1", c keeps its
         // FromWorkflowVariable default, and b is dropped.
         foreach (var newMapping in includedEditorForm.VariableMappings.VariableMappingCollection)
         {
            var changedMaping = namesAndNewVars.FirstOrDefault(om => om.Name == newMapping.VariableName);
            if (changedMaping is not null)
               newMapping.MappingExpression = changedMaping.Expression;
         }


         var start = includedEditorForm.VariableMappings?.VariableMappingCollection;

         // The expression variables come from VariableSpace, and the mapping list starts expanded.
         e.SubAdapter = new VariableMappingAdapter(start,
            new WorkflowVariableCollection(VariableSpace)) { IsExpanded = true };
      }



      private void Editor_OpenWorkflow(object sender, OpenObjectEventArgs e)
      {
         // Setting DialogResult ends the modal dialog with OK. OpenVersion then hands the picked
         // version to subscribers.
         DialogResult = DialogResult.OK;
         OpenVersion?.Invoke(this, Configuration.VersionIdentifier);
      }

      protected override bool ValidateOutput()
      {
         // This is the only check. A whitespace-only name passes.
         if (string.IsNullOrEmpty(Configuration.OutputRecord))
         {
            MessageBox.Show("You must enter a valid target variable name", "Error", MessageBoxButtons.OK,
               MessageBoxIcon.Hand);
            return false;
         }

         return true;
      }

      public Point FormLocationPoint()
      {
         // This is the location saved by the closing handler.
         var location = Properties.Settings.Default.IncludedWorkflowStepLocation;
         return location;
      }
   }
}
