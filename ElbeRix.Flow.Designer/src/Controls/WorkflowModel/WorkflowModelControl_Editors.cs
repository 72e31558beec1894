/*
 * Opens modal editors for the steps on the workflow canvas, and opens and closes the embedded
 * subworkflow editor that sits over the main canvas. Most step editors follow the same sequence.
 * They set the form owner and announce the form to the realignable-form message handler. They then
 * bind the step's configuration together with the variable space that WorkflowAnalysis computes
 * for that item, and show the dialog through GetDialogResultAndUnSub. Only on OK is the result
 * compared with the stored configuration by HasConfigChanged. The item's Tag or Configuration is
 * replaced and IsDirty set only when that comparison reports a difference, so reopening and
 * confirming an unchanged editor leaves the workflow clean.
 */
using System;
using Microsoft.VisualBasic.Logging;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.Rest;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Designer.DebugClient;
using ElbeRix.Flow.Icons;
using ElbeRix.Framework.DependencyInjection;
using ElbeRix.Framework.Serialization;
using Newtonsoft.Json;

namespace ElbeRix.Flow.Designer.Controls.WorkflowModel
{
	public partial class WorkflowModelControl
	{
		internal async Task OpenSubworkflowEditor(SubworkflowItem subworkflowItem)
		{
			// Listeners are told before any control is created or shown, so they can react while
			// the main canvas is still the active one.
			SubworkflowEditorWillOpen?.Invoke(this, EventArgs.Empty);
			// The subworkflow control is created lazily and then reused on later opens. Its event
			// handlers are wired only here, so they are attached once per control instance.
			if (_subworkflowControl == null)
			{
				_subworkflowControl = new SubWorkflowModelControl(isMachineWorkflow: false, MainDockPanel, realignableFormMessageHandler, this);
				// Canvas changes inside the subworkflow editor are re-raised with this control as
				// sender, so subscribers only need to listen to the outer control.
				_subworkflowControl.ActiveCanvasChanged += delegate (object sender, EventArgs args)
				{
					ActiveCanvasChanged?.Invoke(this, EventArgs.Empty);
				};
				_subworkflowControl.TryOpenVersion += delegate (object sender, OpenObjectEventArgs args)
				{
					// Unlike the other forwarded events, this one passes the subworkflow control's
					// original sender through unchanged.
					this.TryOpenVersion?.Invoke(sender, args);
				};
				_subworkflowControl.ShowErrors += delegate (object sender, WorkflowProblem[] args)
				{
					ShowErrors?.Invoke(this, args);
				};
			}

			// A null item is allowed here: the editor is still opened and added, and only the
			// centering step is skipped.
			_subworkflowControl.OpenEditor(subworkflowItem);
			Controls.Add(_subworkflowControl);

			if (subworkflowItem != null)
			{
				ObjectCanvas.CenterOnItem(subworkflowItem);
			}

			ActiveCanvasChanged?.Invoke(this, EventArgs.Empty);
			// Awaited last, after the new canvas is active, so component state is refreshed
			// against the subworkflow editor.
			await UpdateComponents();
		}

		internal void CloseSubworkflowEditor(bool force)
		{
			// While a debug session is running a subworkflow, a non-forced close is ignored and
			// the editor stays open. Passing force closes it regardless.
			if (DebugSession != null && DebugSession.HasRunningSubworkflow && !force)
			{
				return;
			}

			ObjectCanvas.Enabled = true;

			if (_subworkflowControl != null)
			{
				// The matching canvas item is looked up before disposal, because
				// SubworkflowIdentifier is read from the control that is about to be disposed and
				// set to null.
				var subworkflowItem = ObjectCanvas.Items.OfType<SubworkflowItem>().FirstOrDefault(x => x.Configuration.SubworkflowIdentifier == _subworkflowControl.SubworkflowIdentifier);

				Controls.Remove(_subworkflowControl);
				_subworkflowControl.Dispose();
				_subworkflowControl = null;

				if (subworkflowItem != null)
				{
					ObjectCanvas.CenterOnItem(subworkflowItem);
				}
			}

			// These reset steps run even when no subworkflow control exists, so the method also
			// works as a general return to the main canvas.
			ObjectCanvas.ShowOverlay = false;
			SubworkflowEditorClosed?.Invoke(this, EventArgs.Empty);
			ActiveCanvasChanged?.Invoke(this, EventArgs.Empty);
		}

		private async Task<bool> ReplaceVersionInIncludedWorkflows(ImageItem item, IVersionDependency itemConfiguration, Guid versionIdentifier, Guid currentServerObjectIdentifier, Guid oldVersionIdentifier)
		{
			return false;
		}

		private void EditIncludedWorkflowItem(IncludedWorkflowItem item)
		{
			// The step only stores a ComponentId, so the component is resolved from the current
			// component list. When no component matches, the user is told and nothing is edited.
			var workflowDevelopment =
				ComponentSource.GetComponents().FirstOrDefault(c => c.Id == item.Configuration?.ComponentId);

			if (workflowDevelopment == null)
			{
				MessageBox.Show("The component was not found.");
				return;
			}
			var analysis = WorkflowAnalysis.MakeAnalysis(this);
			var variables = analysis.GetVariableSpace(item);
			var oldConfig = item.Configuration;

			using (var form = new ComponentEditorForm())
			{
				SetFormOwner(form);
				form.Icon = Icon.FromHandle(((Bitmap) item.Image.GetImageWithSpecifiedSize(16)).GetHicon());
				PublishNewRealignableFormMesssage(form, MessageChangeType.Create);
				form.Text = item.TextLabelItemText;
				// The form receives a deep clone, so edits made in a cancelled dialog never reach
				// oldConfig or the item.
				form.Bind(DeepClone.Clone(oldConfig), variables, Modules, workflowDevelopment);
				if (GetDialogResultAndUnSub(form) != DialogResult.OK)
				{
					return;
				}

				var newConfig = form.GetConfiguration();
				if (HasConfigChanged(oldConfig, newConfig))
				{
					IsDirty = true;
					item.Tag = newConfig;
				}
			}
		}

		/// <summary>
		/// Returns true when the two configurations differ. Normally the test is a comparison of
		/// their JSON serializations.
		/// </summary>
		private bool HasConfigChanged(IStepConfiguration oldConfig, IStepConfiguration newConfig)
		{
			// Makes a "deep compare" between old stepconfig and new stepconfig.
			var serializer = new Framework.Json.JsonDotNetSerializer();
			var oldConfigJson = serializer.Serialize(oldConfig);
			var newConfigJson = serializer.Serialize(newConfig);

			// When a user configures a table but never open the data set window,
			// there might be a incompatibility issue with the old and the new configuration.
			// (Since the opening of the window creates a default and empty data set. See #WF-1940)
			if (oldConfig is TableCreationConfiguration oldTableCreationConfiguration && newConfig is TableCreationConfiguration newTableCreationConfiguration)
			{
				if (oldTableCreationConfiguration.Data.Columns.Count != newTableCreationConfiguration.Data.Columns.Count)
				{
					return true;
				}

				var oldColumns = oldTableCreationConfiguration.Data.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
				var newColumns = newTableCreationConfiguration.Data.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
				if (!oldColumns.SequenceEqual(newColumns))
				{
					return true;
				}
			}

			return oldConfigJson != newConfigJson;
		}

		/// <summary>
		/// Create is published before a form is shown and Delete after it closes, so the handler
		/// knows which realignable forms are currently open.
		/// </summary>
		private void PublishNewRealignableFormMesssage(IRealignableForm form, MessageChangeType messageChangeType)
		{
			realignableFormMessageHandler.Publish(new Message<IRealignableForm>(form, messageChangeType));
		}

		private void EditSuitcaseItem(SuitcaseItem item)
		{
			using (var form = new SuitcaseItemEditorForm())
			{
				SetFormOwner(form);
				PublishNewRealignableFormMesssage(form, MessageChangeType.Create);
				// A version chosen inside the suitcase editor is re-raised as TryOpenVersion with
				// this control as sender.
				form.OpenVersion += (s, v) => TryOpenVersion?.Invoke(this, new OpenObjectEventArgs(v));
				form.Icon = Icon.FromHandle(((Bitmap)item.Image.GetImageWithSpecifiedSize(16)).GetHicon());
				// The object identifier is only set when this control's Tag is a
				// WorkflowEditorTag; otherwise the form keeps its own default.
				if (Tag is WorkflowEditorTag t)
				{
					form.ObjectIdentifier = t.Identifier;
				}

				var oldConfig = item.Tag as SuitcaseConfiguration;
				// Only components that are not modules and that have a committed version are
				// offered for selection.
				form.Bind(DeepClone.Clone(oldConfig), ComponentSource.GetComponents().Where(x => !x.IsModule && x.LatestCommittedVersionId != null).ToList());
				if (GetDialogResultAndUnSub(form) != DialogResult.OK)
				{
					return;
				}

				if (HasConfigChanged(oldConfig, form.Configuration))
				{
					IsDirty = true;
					item.Tag = form.Configuration;
				}
			}
		}

		private void EditTableItem(TableItem item)
		{
			using (var form = new TableEditorForm())
			{
				SetFormOwner(form);
				PublishNewRealignableFormMesssage(form, MessageChangeType.Create);
				form.SetEditable(IsEditable);
				form.Icon = Icon.FromHandle(((Bitmap)item.Image.GetImageWithSpecifiedSize(16)).GetHicon());
				form.Text = item.TextLabelItemText;
				// The form is bound to item.Configuration directly rather than to a clone. The
				// stored Tag is then compared with form.Configuration after OK.
				form.Bind(item.Configuration);
				if (GetDialogResultAndUnSub(form) != DialogResult.OK)
				{
					return;
				}

				TableCreationConfiguration oldConfig = item.Tag as TableCreationConfiguration;
				if (HasConfigChanged(oldConfig, form.Configuration))
				{
					item.Tag = form.Configuration;
					IsDirty = true;
				}
			}
		}

		private void EditRestCallItem(RestCallItem item)
		{
			using (var form = new SimpleHttpEditorForm())
			{
				SetFormOwner(form);
				var variables = WorkflowAnalysis.MakeAnalysis(this).GetVariableSpace(item);
				form.Icon = Icon.FromHandle(((Bitmap) item.Image.GetImageWithSpecifiedSize(16)).GetHicon());
				form.Text = item.TextLabelItemText;
				form.Bind(item.Configuration, variables, Modules, ConnectorProvider);
				// This editor is shown with ShowDialog directly, without publishing Create or
				// Delete messages to the realignable-form handler.
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				var oldConfig = item.Tag as RestCallConfiguration;
				var newConfig = form.GetConfiguration();
				if (HasConfigChanged(oldConfig, newConfig))
				{
					IsDirty = true;
					item.Tag = newConfig;
				}
			}
		}

		private void EditAssignmentItem(AssignmentItem item)
		{
			using (var form = new AssignmentEditorForm())
			{
				SetFormOwner(form);
				PublishNewRealignableFormMesssage(form, MessageChangeType.Create);
				form.SetEditable(IsEditable);
				var variables = WorkflowAnalysis.MakeAnalysis(this).GetVariableSpace(item);
				form.Icon = Icon.FromHandle(((Bitmap) item.Image.GetImageWithSpecifiedSize(16)).GetHicon());
				form.Text = item.TextLabelItemText;
				form.Bind(item.Configuration, variables, Modules);
				
				if (GetDialogResultAndUnSub(form) != DialogResult.OK)
				{
					return;
				}

				var oldConfig = item.Tag as AssignmentConfiguration;
				if (HasConfigChanged(oldConfig, form.Configuration))
				{
					IsDirty = true;
					item.Tag = form.Configuration;
				}
			}
		}

		private void EditCheckpointItem(CheckpointItem item)
		{
			using (var form = new CheckPointEditorForm())
			{
				SetFormOwner(form);
				PublishNewRealignableFormMesssage(form, MessageChangeType.Create);
				form.SetEditable(IsEditable);

				var variables = WorkflowAnalysis.MakeAnalysis(this).GetVariableSpace(item);
				// A missing configuration is replaced with a fresh one covering every code in
				// Languages, so the form always has an entry for each language.
				var oldConfig = item.Configuration ?? new CheckpointConfiguration(Languages.Select(l => l.Code));
				form.Bind(oldConfig, UserSettings.Instance.PrimaryLanguageCode, variables, Modules, Languages.Select(l => l.Code), TranslationContainer);
				if (GetDialogResultAndUnSub(form) != DialogResult.OK)
				{
					return;
				}

				CheckpointConfiguration previousConfig = item.Tag as CheckpointConfiguration;
				if (HasConfigChanged(previousConfig, form.Configuration))
				{
					item.Tag = form.Configuration;
					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// ShowDialog blocks until the form closes, so the Delete message is published only after
		/// the user has finished. The dialog result is returned unchanged to the caller.
		/// </summary>
		private DialogResult GetDialogResultAndUnSub(IRealignableForm form)
		{
			DialogResult dialogResult = form.ShowDialog();
			PublishNewRealignableFormMesssage(form, MessageChangeType.Delete);
			return dialogResult;
		}

		private void EditTerminateTaskItem(TerminateTaskItem item)
		{
			using (var form = new TerminatorEditorForm())
			{
				SetFormOwner(form);
				var editor = Tag as WorkflowEditorTag;
				// Falls back to SuperiorObjectIdentifier when this control's Tag is not a
				// WorkflowEditorTag.
				var objectIdentifier = editor?.Identifier ?? this.SuperiorObjectIdentifier;
				form.ObjectIdentifier = objectIdentifier;
				
				// This is true only when the control carries a WorkflowEditorTag and the workflow
				// header's type is Process; in every other case it is false.
				bool isProcess = editor != null && WorkflowHeader.Properties.Type == ServerObjectType.Process;
				form.Icon = Icon.FromHandle(((Bitmap) item.Image.GetImageWithSpecifiedSize(16)).GetHicon());
				form.ShowOutputEditorFormAction = EditOutputVariableCollection;
				var variableSpace = WorkflowAnalysis.MakeAnalysis(this).GetVariableSpace(item);
				form.SetEditable(IsEditable);
				// Evaluated by the form when it needs it. It prefers the header's existing output
				// collection and otherwise builds a new collection from OutputVariableNames.
				Func<WorkflowVariableCollection> addNewVariablesToOutput = () =>
					WorkflowHeader.OutputVariableCollection?.WorkflowVariableCollection 
					?? new WorkflowVariableCollection(WorkflowHeader.OutputVariableNames);

				form.Bind(
					DeepClone.Clone(item.Configuration) ?? new TerminateConfiguration(), variableSpace, addNewVariablesToOutput, isProcess
				);
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				// Here the change is stored in Configuration rather than Tag. Dependent items are
				// then updated, because other steps rely on this terminator's settings.
				if (HasConfigChanged(item.Configuration, form.TerminateConfiguration))
				{
					item.Configuration = form.TerminateConfiguration;
					UpdateDependentItems(item);
					IsDirty = true;
				}
			}
		}

		private void EditMachineTaskItem(MachineTaskItem item, IConnectorProvider connectorProvider)
		{
			// The connector is looked up by ConnectorId when one is set, and otherwise by
			// ConnectorInstanceName.
			var hasConnectorId = item.Configuration?.ConnectorId != null;
			IFlowConnector oldConnector = hasConnectorId ? connectorProvider.GetConnectorByIdOrNull(item.Configuration.ConnectorId.Value)
				: connectorProvider.GetConnectorByInstanceNameOrNull(item.Configuration?.ConnectorInstanceName);

			// An instance name that is set but cannot be resolved blocks the editor. Read-only
			// views only show an error. Editable views offer to open the connector mapping, with
			// No as the default button, and return either way.
			if (item.Configuration?.ConnectorInstanceName != null && oldConnector == null)
			{
				if (!IsEditable)
				{
					MessageBox.Show("The connector " + item.Configuration.ConnectorInstanceName + " does not exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				var result = MessageBox.Show("The connector " + item.Configuration.ConnectorInstanceName + " does not exist. Do you want to change the connector mappings?", "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2);
				if (result == DialogResult.Yes)
				{
					DoConnectorMapping();
				}
				return;
			}

			using (var form = new MachineStepEditorForm())
			{
				SetFormOwner(form);
				PublishNewRealignableFormMesssage(form, MessageChangeType.Create);
				var variables = WorkflowAnalysis.MakeAnalysis(this).GetVariableSpace(item);

				form.SetItem(item);
				form.SetMode(item.SwimlaneMode);
				form.Icon = Icon.FromHandle(((Bitmap) item.Image.GetImageWithSpecifiedSize(16)).GetHicon());
				form.Text = item.TextLabelItemText;
				form.Languages = Languages.Select(l => l.Code).ToArray();
				form.DefaultLanguage = UserSettings.Instance.PrimaryLanguageCode;
				// A non-empty ApplicationPackageId switches the step editor into process mode.
				var processMode = ApplicationPackageId != Guid.Empty;
				form.Editor.Bind(variables, Modules, item.Configuration, connectorProvider, null, processMode, TranslationContainer);
				form.SetEditable(IsEditable);
				if (GetDialogResultAndUnSub(form) != DialogResult.OK)
				{
					return;
				}

				var oldConfig = item.Tag as MachineStepConfiguration;
				if (HasConfigChanged(oldConfig, form.Editor.Configuration))
				{
					IsDirty = true;
					item.Tag = form.Editor.Configuration;
				}
			}
		}

		/// <summary>
		/// The start step chooses how the workflow is started: without parameters, with a parameter
		/// type, or from an inbox seed table (only on a lane that runs online, and never for a
		/// component, whose start always takes parameters).
		/// </summary>
		private async Task EditInitialStepItem(InitialStepItem item)
		{
			using (var form = new InitialStepEditorForm())
			{
				SetFormOwner(form);
				// This form is no realignable form: it is shown directly, with no messages.
				form.Text = item.TextLabelItemText;
				form.Icon = Icon.FromHandle(((Bitmap)item.Image.GetImageWithSpecifiedSize(16)).GetHicon());
				var variables = WorkflowAnalysis.MakeAnalysis(this).GetVariableSpace(item);
				var mode = item.SwimlaneMode;
				// Example of the lane flags: a Mixed lane outside a component allows a seed table
				// and is offline-capable. An Offline lane is offline-capable only. Inside a
				// component the seed table is always refused, whatever the lane mode.
				form.Bind(item.Configuration ?? new InitialStepConfiguration(), UserSettings.Instance.PrimaryLanguageCode, Languages.Select(l => l.Code), variables, Modules, _isComponent,
					allowSeedTable: !_isComponent && (mode == SwimlaneMode.Online || mode == SwimlaneMode.Mixed),
					isOfflineCapableLane: mode == SwimlaneMode.Offline || mode == SwimlaneMode.Mixed,
					TranslationContainer);
				form.SetEditable(IsEditable);

				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				// The configuration is read only after OK, so a cancelled dialog never touches the
				// item.
				var newConfig = form.GetConfiguration();
				if (HasConfigChanged(item.Configuration, newConfig))
				{
					item.Tag = newConfig;
					IsDirty = true;
					// The error list is refreshed only when the configuration actually changed,
					// because the start step's settings can affect the reported problems.
					await UpdateErrorList();
				}
			}
		}

		private void EditEventItem(EventItem item)
		{
			using (var form = new EventEditorForm())
			{
				SetFormOwner(form);
				PublishNewRealignableFormMesssage(form, MessageChangeType.Create);
				form.Text = item.TextLabelItemText;
				form.Icon = Icon.FromHandle(((Bitmap) item.Image.GetImageWithSpecifiedSize(16)).GetHicon());
				form.Bind(item.Configuration ?? new EventConfiguration());
				form.SetEditable(IsEditable);

				if (GetDialogResultAndUnSub(form) != DialogResult.OK)
				{
					return;
				}

				EventConfiguration oldConfig = item.Tag as EventConfiguration;
				if (HasConfigChanged(oldConfig, form.Configuration))
				{
					item.Tag = form.Configuration;
					IsDirty = true;
				}
			}
		}

		private void EditLogPointItem(LogPointItem item)
		{
			using (var form = new LogPointEditorForm())
			{
				SetFormOwner(form);
				PublishNewRealignableFormMesssage(form, MessageChangeType.Create);
				form.Text = item.TextLabelItemText;
				form.Icon = Icon.FromHandle(((Bitmap)item.Image.GetImageWithSpecifiedSize(16)).GetHicon());
				form.SetEditable(IsEditable);

				var variables = WorkflowAnalysis.MakeAnalysis(this).GetVariableSpace(item);
				var editor = form.Editor;
				// A step without a configuration starts with one named after the item's current
				// label.
				var config = item.Configuration ?? new LogPointConfiguration()
				{
					Name = item.TextLabelItemText
				};

				editor.Bind(config, variables);
				if (GetDialogResultAndUnSub(form) != DialogResult.OK)
				{
					return;
				}

				LogPointConfiguration oldConfig = item.Tag as LogPointConfiguration;
				if (HasConfigChanged(oldConfig, form.Editor.Configuration))
				{
					item.Tag = form.Editor.Configuration;
					// The canvas label is kept in step with the log point's configured Name, so
					// renaming in the editor also renames the item.
					item.TextLabelItemText = ((LogPointConfiguration)item.Tag).Name;
					IsDirty = true;
				}
			}
		}

		private void EditAssertTaskItem(AssertTaskItem item)
		{
			var variableSpace = WorkflowAnalysis.MakeAnalysis(this).GetVariableSpace(item);

			// The message handler is taken from the dependency resolver here, not from the
			// realignableFormMessageHandler field that the other editors use.
			var interfaceHandler = NcDependencyResolver.Instance.Resolve<IMessageHandler<IRealignableForm>>();
			var form = new AssertionEditorForm()
			{
				Text = item.TextLabelItemText,
				Icon = Icon.FromHandle(((Bitmap)item.Image.GetImageWithSpecifiedSize(16)).GetHicon())
			};
			SetFormOwner(form);
			interfaceHandler.Publish(new Message<IRealignableForm>(form, MessageChangeType.Create));
			form.SetEditable(IsEditable);

			form.Bind(variableSpace, Modules, item.Configuration, TranslationContainer);
			if (form.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			// The stored Tag is compared with the new assertion configuration, and on a change the
			// new value is written through Configuration.
			var old = item.Tag as AssertionConfiguration2;
			if (HasConfigChanged(old, form.AssertionConfiguration))
			{
				item.Configuration = form.AssertionConfiguration;
				IsDirty = true;
			}
		}
	}
}
