/*
 * Shows help requests fetched from the presenter in a read-only, searchable grid. On load,
 * ShowHelpRequests wires the refresh button and the finished checkbox, does the first load, and
 * only then installs the search predicate. Each load turns the shared requests into
 * DesignerHelpRequest rows, rebinds the grid through ShowDataGrid, hides the extra columns,
 * renames the headers and sorts the rows. Typing in the search box hides the rows that don't
 * match. Every reload raises ClearDetails first; HandleDetails passes on whatever object the grid
 * controller hands to ViewAction.
 */
using DevAge.ComponentModel;
using ElbeRix.Controls.TextBoxControls;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Controls.Admin;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Framework.Util;
using ElbeRix.Framework.Util.Collections;
using SourceGrid;
using SourceGrid.Conditions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using BinaryPredicate = System.Func<object, string, bool>;
using Elberix.Flow.Studio.Common;

namespace ElbeRix.Flow.Designer.Controls.Monitoring.HelpRequests
{

	public class MonitoringHelpRequestListControl : UserControl
	{
		/// <summary>
		/// Stays null until the first load finishes, so any search text typed before then is
		/// ignored.
		/// </summary>
		BinaryPredicate _filterFunc;
		readonly ProgressService _progressService;

		/// <summary>
		/// Called by the GridController added in the constructor; it forwards the object to
		/// HandleDetails subscribers.
		/// </summary>
		private void ViewAction(object obj)
		{
			HandleDetails?.Invoke(obj);
		}

		public event Action<object> HandleDetails;
		public event Action ClearDetails;

		MonitoringPresenter Presenter { get; }

		public MonitoringHelpRequestListControl(MonitoringPresenter presenter)
		{
			InitializeComponent();

			Presenter = presenter;

			_progressService = new ProgressService(this, 6);

			dataGrid.Font = new Font("Segoe UI", 8.25f);
			dataGrid.SelectionMode = GridSelectionMode.Row;
			dataGrid.Selection.EnableMultiSelection = true;
			dataGrid.Controller.AddController(new GridController(dataGrid, ViewAction));
			dataGrid.Selection.BackColor = Color.Transparent;
			searchTextBox.Cue = "Search...";
			searchTextBox.TextChanged += (s, e) => Filter((s as TextBox)?.Text);
		}

		/// <summary>
		/// async void is used because this is an event override. The event wiring in
		/// ShowHelpRequests runs once per load of the control.
		/// </summary>
		protected override async void OnLoad(EventArgs e)
		{
			await _progressService.ExecuteWithProgress(ShowHelpRequests());
		}

		/// <summary>
		/// Clears the details view before reloading, so the old details are not left beside the new
		/// rows.
		/// </summary>
		public async Task ReloadHelpRequests()
		{
			ClearDetails?.Invoke();
			await LoadDataForHelpRequests();
		}

		/// <summary>
		/// An empty search text matches every row, because IndexOf with an empty string returns 0.
		/// </summary>
		private void Filter(string searchText)
		{
			if (_filterFunc == null)
			{
				return;
			}

			// Any selection is cleared before rows are hidden.
			dataGrid.SelectedDataRows = null;
			dataGrid.Rows.SuspendLayout();
			// Starts at 1 because row 0 is the single fixed header row (FixedRows = 1).
			for (var i = 1; i < dataGrid.Rows.Count; i++)
			{
				var row = dataGrid.Rows.IndexToDataSourceRow(i);

				if (_filterFunc(row, searchText))
				{
					dataGrid.Rows.ShowRow(i);
				}
				else
				{
					dataGrid.Rows.HideRow(i);
				}
			}

			dataGrid.Rows.ResumeLayout();
		}

		/// <summary>
		/// Rebinds the grid to a new source. Any column whose header callback returns null keeps
		/// its property name as the header.
		/// </summary>
		private void ShowDataGrid(IBoundList source, Func<DataGridColumn, string> colName,
			params PropertyDescriptor[] hideProperties)
		{
			// Shows the rows hidden by an earlier search again before rebinding. After a reload,
			// the current search text is applied only on the next text change.
			for (var i = 0; i < dataGrid.Rows.Count; i++)
			{
				dataGrid.Rows.ShowRow(i);
			}
			dataGrid.Columns.Clear();
			// The source is set to null before the new one, so the binding is replaced even when
			// the grid already holds a list.
			dataGrid.DataSource = null;
			dataGrid.DataSource = source;

			hideProperties
				.Each(p => dataGrid.Columns.HideColumn(dataGrid.Columns.DataSourceColumnToIndex(p)));

			foreach (DataGridColumn column in dataGrid.Columns)
			{
				column.DataCell.View.Border = new DevAge.Drawing.RectangleBorder(
					new DevAge.Drawing.BorderLine(Color.LightGray, 1),
					DevAge.Drawing.BorderLine.NoBorder);
				column.Conditions.Add(ConditionBuilder.AlternateView(column.DataCell.View,
				Color.WhiteSmoke, Color.Black));
				column.HeaderCell.View.Font = new Font(dataGrid.Font, FontStyle.Bold);
				if (colName != null)
				{
					column.HeaderCell.Model.ValueModel.SetValue(
							new CellContext(dataGrid, new Position(1, column.Index)),
							colName(column) ?? column.PropertyName
						);
				}
			}

			dataGrid.Columns.StretchToFit();

			// Sorts ascending by the first column that is not hidden, then stops.
			foreach (DataGridColumn column in dataGrid.Columns)
			{
				if (!hideProperties.Contains(column.PropertyColumn))
				{
					source.ApplySort(new ListSortDescriptionCollection(
							new[] { new ListSortDescription(column.PropertyColumn, ListSortDirection.Ascending) }
						));
					break;
				}
			}
		}

		private async Task ShowHelpRequests()
		{
			refreshButton.NotifyDefault(false);
			refreshButton.Click += async (sender, args) =>
			{
				ClearDetails?.Invoke();
				await LoadDataForHelpRequests();
			};

			finishedCheckBox.Visible = true;
			// Unlike the refresh button, this reload runs inside the progress service.
			finishedCheckBox.CheckedChanged += async (sender, args) => await _progressService.ExecuteWithProgress(ReloadHelpRequests());

			await LoadDataForHelpRequests();

			// Matches when any of the seven text fields contains the search text, ignoring case.
			// For example, "adm" matches a row whose Login is "Admin".
			_filterFunc = (o, f) =>
				((DesignerHelpRequest)o).Id.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0 ||
				((DesignerHelpRequest)o).Login.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0 ||
				((DesignerHelpRequest)o).WorkflowName.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0 ||
				((DesignerHelpRequest)o).Status.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0 ||
				((DesignerHelpRequest)o).ErrorMessage.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0 ||
				((DesignerHelpRequest)o).InstanceName.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0 ||
				((DesignerHelpRequest)o).TransactionName.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		private async Task LoadDataForHelpRequests()
		{
			List<SharedHelpRequest> helpRequests = await Presenter.GetHelpRequests();

			// Unless the checkbox is ticked, requests with status FINISHED, USER_CANCELED or
			// COORDINATOR_REJECTED are dropped.
			if (!finishedCheckBox.Checked)
				helpRequests = helpRequests.Where(r => r.Status != SharedHelpRequestStatus.FINISHED && r.Status != SharedHelpRequestStatus.USER_CANCELED && r.Status != SharedHelpRequestStatus.COORDINATOR_REJECTED).ToList();

			var requests = new List<DesignerHelpRequest>();
			foreach (var helpRequest in helpRequests)
			{
				requests.Add(DesignerHelpRequest.FromShared(helpRequest));
			}

			// The grid is read-only: rows can't be added, edited or deleted.
			var list = new BoundList<DesignerHelpRequest>(requests)
			{
				AllowDelete = false,
				AllowEdit = false,
				AllowNew = false
			};

			// Any property not listed here gets null, so its header stays as the property name.
			ShowDataGrid(list, c =>
			{
				switch (c.PropertyName)
				{
					case "Id":
						return "Request ID";
					case "Login":
						return "Login";
					case "WorkflowName":
						return "Workflow name";
					case "TimeStamp":
						return "Time stamp";
					case "Status":
						return "Status";
					case "ErrorMessage":
						return "Error message";
					case "InstanceName":
						return "Instance name";
					case "TransactionName":
						return "Transaction name";
					default:
						return null;
				}
			}, list.GetItemProperty("ProcessIdentity", StringComparison.InvariantCultureIgnoreCase),
			list.GetItemProperty("ExecutionIdentity", StringComparison.InvariantCultureIgnoreCase),
			list.GetItemProperty("DeliverableExecution", StringComparison.InvariantCultureIgnoreCase),
			list.GetItemProperty("Workflow", StringComparison.InvariantCultureIgnoreCase),
			list.GetItemProperty("WorkflowVersion", StringComparison.InvariantCultureIgnoreCase),
			list.GetItemProperty("RequestComment", StringComparison.InvariantCultureIgnoreCase),
			list.GetItemProperty("ResponseComment", StringComparison.InvariantCultureIgnoreCase),
			list.GetItemProperty("LanguageCode", StringComparison.InvariantCultureIgnoreCase),
			list.GetItemProperty("HandoverIdentity", StringComparison.InvariantCultureIgnoreCase));

			// Replaces the ascending sort applied in ShowDataGrid with a descending sort on the
			// column at index 8.
			var col = dataGrid.Columns[8];
			list.ApplySort(new ListSortDescriptionCollection(new[] { new ListSortDescription(col.PropertyColumn, ListSortDirection.Descending) }));
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the designer components only on an explicit Dispose, not on finalization.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(MonitoringHelpRequestListControl));
			this.title = new System.Windows.Forms.Label();
			this.refreshButton = new System.Windows.Forms.Button();
			this.finishedCheckBox = new System.Windows.Forms.CheckBox();
			this.dataGrid = new SourceGrid.DataGrid();
			this.searchTextBox = new ElbeRix.Controls.TextBoxControls.CueTextBox();
			this.SuspendLayout();
			// 
			// title
			// 
			this.title.AutoSize = true;
			this.title.Font = new System.Drawing.Font("Segoe UI", 15.75F);
			this.title.Location = new System.Drawing.Point(27, 20);
			this.title.Name = "title";
			this.title.Size = new System.Drawing.Size(140, 30);
			this.title.TabIndex = 0;
			this.title.Text = "Help requests";
			// 
			// refreshButton
			// 
			this.refreshButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.refreshButton.Cursor = System.Windows.Forms.Cursors.Default;
			this.refreshButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.refreshButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.refreshButton.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold);
			this.refreshButton.Image = ((System.Drawing.Image)(resources.GetObject("refreshButton.Image")));
			this.refreshButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.refreshButton.Location = new System.Drawing.Point(626, 21);
			this.refreshButton.Name = "refreshButton";
			this.refreshButton.Size = new System.Drawing.Size(139, 35);
			this.refreshButton.TabIndex = 11;
			this.refreshButton.Text = "Refresh";
			this.refreshButton.UseVisualStyleBackColor = true;
			// 
			// finishedCheckBox
			// 
			this.finishedCheckBox.AutoSize = true;
			this.finishedCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			this.finishedCheckBox.Location = new System.Drawing.Point(378, 67);
			this.finishedCheckBox.Name = "finishedCheckBox";
			this.finishedCheckBox.Size = new System.Drawing.Size(161, 17);
			this.finishedCheckBox.TabIndex = 12;
			this.finishedCheckBox.Text = "include finished/cancelled";
			this.finishedCheckBox.UseVisualStyleBackColor = true;
			// 
			// dataGrid
			// 
			this.dataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.dataGrid.AutoStretchColumnsToFitWidth = true;
			this.dataGrid.DeleteQuestionMessage = "Are you sure to delete all the selected rows?";
			this.dataGrid.DeleteRowsWithDeleteKey = false;
			this.dataGrid.EnableSort = false;
			this.dataGrid.FixedRows = 1;
			this.dataGrid.Location = new System.Drawing.Point(32, 97);
			this.dataGrid.Margin = new System.Windows.Forms.Padding(0);
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.SelectionMode = SourceGrid.GridSelectionMode.Row;
			this.dataGrid.Size = new System.Drawing.Size(733, 234);
			this.dataGrid.TabIndex = 13;
			this.dataGrid.TabStop = true;
			this.dataGrid.ToolTipText = "";
			// 
			// searchTextBox
			// 
			this.searchTextBox.Cue = null;
			this.searchTextBox.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Italic);
			this.searchTextBox.Location = new System.Drawing.Point(32, 65);
			this.searchTextBox.Name = "searchTextBox";
			this.searchTextBox.Size = new System.Drawing.Size(340, 22);
			this.searchTextBox.TabIndex = 14;
			// 
			// MonitoringHelpRequestListControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.searchTextBox);
			this.Controls.Add(this.dataGrid);
			this.Controls.Add(this.finishedCheckBox);
			this.Controls.Add(this.refreshButton);
			this.Controls.Add(this.title);
			this.Name = "MonitoringHelpRequestListControl";
			this.Size = new System.Drawing.Size(781, 359);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Container for designer components, disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label title;
		private System.Windows.Forms.Button refreshButton;
		private System.Windows.Forms.CheckBox finishedCheckBox;
		private SourceGrid.DataGrid dataGrid;
		private CueTextBox searchTextBox;

		#endregion
	}
}
