/*
 * Edits a table of string values in a grid and turns it into a TableCreationConfiguration. Bind
 * fills the grid from an existing configuration's DataTable, or starts a blank one, and
 * Configuration builds a new DataTable from the grid through CreateDataTable. The user can rename,
 * add and delete columns, delete rows, and import or export CSV text. SetEditable switches the
 * controls between read-only and editable; an owning FlowCanvasDockable calls it through its
 * EditStatusChanged event. Window size, location and maximized state are kept in application
 * settings, saved on resize end and on close, and restored on load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Controls;
using ElbeRix.Controls.Variable;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2.Runtime.Util;
using ElbeRix.Framework.DependencyInjection;
using ElbeRix.Framework.Util;
using ElbeRix.Framework.WinForms.Wrappers;

namespace ElbeRix.Flow.Designer.Forms {
    /// <summary>
    /// The IRealignableForm members at the end are explicit and forward to the Form's own Width,
    /// Height, Location and ShowDialog.
    /// </summary>
    public class TableEditorForm : Form, IRealignableForm, IEditableEditorForm {
        private IContainer components;
        /// <summary>
        /// Its last row is always the placeholder for adding new rows. CreateDataTable,
        /// ReadDataTable and deleteRowButton_Click all count on that row being there.
        /// </summary>
        private TableEditorGrid grid;
        /// <summary>
        /// Its text becomes both the configuration's Target and the DataTable's TableName.
        /// </summary>
        private VariableNameTextBox targetTextBox;
        private Label label1;
        private Button addColumnButton;
        private Button editButton;
        private Button okButton;
        private Button cancelButton;
        private Button deleteColumnButton;
        private Button deleteRowButton;
        private FlowHelpProvider flowHelpProvider1;
        private Button importButton;
        private Button exportButton;

        /// <summary>
        /// Settable from outside. Only CheckColumnNames shows its message through it; the other
        /// messages call MessageBox directly.
        /// </summary>
        public IMessageBox MessageBoxWrapper { get; set; }

        /// <summary>
        /// The header-click and text-changed handlers are attached here; the other handlers are
        /// attached in InitializeComponent.
        /// </summary>
        public TableEditorForm() {
            InitializeComponent();
            grid.ColumnHeaderClick += grid_ColumnHeaderClick;
            targetTextBox.TextChanged += targetTextBox_TextChanged;
            MessageBoxWrapper = new MessageBoxWrapper();
        }

        private void TableEditorForm_OnLoad(object sender, EventArgs e) {
            // The handler is resolved on every load, and this form is published as a created
            // IRealignableForm before its size is restored.
            var com = NcDependencyResolver.Instance.Resolve<IMessageHandler<IRealignableForm>>();
            com.Publish(new Message<IRealignableForm>(this, MessageChangeType.Create));
            // Only the size is restored here. The stored location is handed out through
            // FormLocationPoint.
            ClientSize = Settings.Default.TableEditorWindowSize;
            if(Settings.Default.TableEditorMaximized)
                WindowState = FormWindowState.Maximized;

            // The edit button and edit-state updates apply only when a canvas owns this form.
            if(Owner is FlowCanvasDockable owner) {
                // The owner decides whether the edit button can be pressed at all; SetEditable
                // decides only whether it is visible.
                editButton.Enabled = owner.IsEditableFromTaskEditor();
                owner.EditStatusChanged += FlowCanvasDockableOnEditStatusChanged;
            }
        }

        /// <summary>
        /// Forwards the owner's edit status, so the controls switch mode while the form stays open.
        /// </summary>
        private void FlowCanvasDockableOnEditStatusChanged(object sender, bool value) {
            SetEditable(value);
        }

        protected override void OnClosed(EventArgs e) {
            // Unsubscribed here so the owner's event no longer calls into a closed form.
            if(Owner is FlowCanvasDockable owner) {
                owner.EditStatusChanged -= FlowCanvasDockableOnEditStatusChanged;
            }
        }

        /// <summary>
        /// ResizeEnd also fires after the user finishes moving the window, so both the new size and
        /// the new location are saved.
        /// </summary>
        private void TableEditorForm_ResizeEnd(object sender, EventArgs e) {
            SetDefaultWindowSettings();
        }

        /// <summary>
        /// async void: Cancel is set before the await because the close goes ahead or stops on its
        /// value when the handler returns at the first await.
        /// </summary>
        private async void TableEditorForm_OnClosing(object sender, FormClosingEventArgs e) {
            // Retry comes from editButton, whose DialogResult is Retry; it asks to switch into
            // edit mode rather than close.
            if(DialogResult == DialogResult.Retry) {
                // Without a canvas owner there is no edit mode to start, so the form closes and
                // the window settings are not saved.
                if(!(Owner is FlowCanvasDockable owner))
                    return;
                e.Cancel = true;
                // Starting edit mode is handed to FormStartEditService with this form and its
                // owning canvas; only StartEditResult.Success counts as started.
                var result = await FormStartEditService.PerformStartEditFromTaskEditor(this, owner);
                e.Cancel = result != StartEditResult.Success;
                // If edit mode did not start, the window settings are not saved.
                if(result != StartEditResult.Success)
                    return;
            }
            // Nothing is saved when neither size nor location changed.
            if(Settings.Default.TableEditorWindowSize == ClientSize && Settings.Default.TableEditorLocation == Location)
                return;
            // A minimized window is not saved, so the next open is not restored at minimized size.
            if(WindowState == FormWindowState.Minimized)
                return;
            // Reached on a normal close, or after edit mode started successfully.
            SetDefaultWindowSettings();
        }

        /// <summary>
        /// Writes all three settings together and saves them at once. When the form is maximized,
        /// ClientSize is the maximized size, so on the next load both that size and the flag are
        /// restored.
        /// </summary>
        private void SetDefaultWindowSettings() {
            Settings.Default.TableEditorMaximized = WindowState == FormWindowState.Maximized;
            Settings.Default.TableEditorWindowSize = ClientSize;
            Settings.Default.TableEditorLocation = Location;
            Settings.Default.Save();
        }

        /// <summary>
        /// Also read by grid_CellEnter to decide whether row deletion can be offered.
        /// </summary>
        public bool IsEditable { get; set; }
        public void SetEditable(bool isEditable)
        {
            IsEditable = isEditable;
            // The edit button shows only while read-only and when the feature flag is on.
            editButton.Visible = !isEditable && FeatureSet.Local.HasFeature(FlowFeature.FormStepEditButton);
            // A disabled grid also keeps OK off through targetTextBox_TextChanged, because that
            // handler checks grid.Enabled.
            grid.Enabled = isEditable;
            addColumnButton.Enabled = isEditable;
            importButton.Enabled = isEditable;
            targetTextBox.Enabled = isEditable;
            deleteColumnButton.Enabled = isEditable;
            deleteRowButton.Enabled = isEditable;

            // OK also needs a non-blank table name.
            okButton.Enabled = isEditable && !string.IsNullOrWhiteSpace(targetTextBox.Text);
        }

        /// <summary>
        /// Columns are added without clearing the grid first, so Bind belongs on a fresh form; a
        /// second call would add to the existing columns. With a configuration, its Data is read
        /// directly, so Data has to be set.
        /// </summary>
        public void Bind(TableCreationConfiguration configOrNull) {
            if(configOrNull != null) {
                targetTextBox.Text = configOrNull.Target;
                ReadDataTable(configOrNull.Data);
            } else {
                // A new table starts with one column and one empty row.
                grid.Columns.Add("column1", "column1");
                // Adds one empty row above the placeholder, so the grid holds two rows and
                // CreateDataTable yields one data row.
                grid.Rows.Add();
            }
        }

        /// <summary>
        /// Builds a new configuration on each read, and ends any cell edit still in progress
        /// through CreateDataTable.
        /// </summary>
        public TableCreationConfiguration Configuration => new TableCreationConfiguration {
            Target = targetTextBox.Text,
            Data = CreateDataTable()
        };

        private DataTable CreateDataTable() {
            // A value still being typed reaches its cell only when the edit ends, which OK does not do.
            grid.EndEdit();
            var dt = new DataTable { TableName = targetTextBox.Text };

            foreach(DataGridViewColumn col in grid.Columns.Cast<DataGridViewColumn>()) {
                // Every column is typed as string, whatever the cells hold.
                dt.Columns.Add(col.Name, typeof(string));
                dt.Columns[col.Name].Caption = col.HeaderText; // Set the Caption property to the column's HeaderText value
            }

            // Ordinals are set only after every column exists, so each DisplayIndex is in range.
            // Columns the user dragged are saved in their shown order.
            foreach(var c in grid.Columns.Cast<DataGridViewColumn>()) {
                // Example: grid columns A, B and C, with B dragged to the front, so A has
                // DisplayIndex 1, B 0 and C 2. A to 1 gives B, A, C; B to 0 and C to 2 keep that
                // order, so the table is saved as B, A, C.
                dt.Columns[c.Name].SetOrdinal(c.DisplayIndex);
            }

            // The grid's last row is the placeholder for adding new rows, so it is skipped: 4 grid
            // rows give 3 data rows.
            foreach(DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().Take(grid.Rows.Count - 1)) {
                var dr = dt.NewRow();
                foreach(DataColumn col in dt.Columns.Cast<DataColumn>()) {
                    // Cells are looked up by the column's Name, so each grid column's Name has to
                    // match its DataColumn name.
                    dr[col.ColumnName] = row.Cells[col.ColumnName].Value;
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Only ColumnName is used for both the grid column name and its header, so a DataTable
        /// Caption is not brought back into the grid.
        /// </summary>
        private void ReadDataTable(DataTable dt) {
            foreach(DataColumn col in dt.Columns.Cast<DataColumn>()) {
                grid.Columns.Add(col.ColumnName, col.ColumnName);
            }

            foreach(DataRow row in dt.Rows.Cast<DataRow>()) {
                // The new row goes in just above the placeholder, so its index is Count - 2.
                grid.Rows.Add();
                foreach(DataGridViewColumn col in grid.Columns.Cast<DataGridViewColumn>()) {
                    // Count - 2 is the row just added, because the placeholder stays last. With 1
                    // filled row, Add makes Count 3, so index 1 is filled.
                    grid.Rows[grid.Rows.Count - 2].Cells[col.Name].Value = row[col.Name];
                }
            }
        }

        private void grid_ColumnHeaderClick(object sender, DataGridViewCellMouseEventArgs e) {
            // e.ColumnIndex is the index in the Columns collection, not the shown position.
            var column = grid.Columns[e.ColumnIndex];
            using (var form = new TableColumnEditorForm()) {
                // The dialog starts with the column's current Name.
                form.Bind(column.Name);
                if(form.ShowDialog() == DialogResult.OK) {
                    // Name and HeaderText are kept equal because rows are read and written by
                    // Name, while the caption comes from HeaderText.
                    column.Name = column.HeaderText = form.ColumnName;
                }
            }
        }

        private void addColumnButton_Click(object sender, EventArgs e) {
            // The new name is derived from the HeaderText values of the existing columns, starting
            // from "column".
            var name = grid.Columns.Cast<DataGridViewColumn>()
                .UniqueName("column", c => c.HeaderText, includingNumber: false);
            grid.Columns.Add(name, name);
        }

        private void exportButton_Click(object sender, EventArgs e) {
            using (var dialog = new SaveFileDialog()) {
                dialog.Title = "Save table as csv file.";
                dialog.Filter = "CSV files(*.csv) | *.csv";
                if(dialog.ShowDialog() != DialogResult.OK)
                    return;
                var path = dialog.FileName;
                try {
                    // ArgumentException, such as from an invalid path, is caught here; IOException
                    // is caught inside WriteAllTextToFile. Both show the same title.
                    WriteAllTextToFile(path);
                } catch(ArgumentException ex) {
                    MessageBox.Show(ex.Message, "Failed to create file.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        private void WriteAllTextToFile(string filePath) {
            try {
                // Export always uses ';', whatever separator was chosen on import.
                var writer = new CsvTableWriter(';');
                // Exports the same DataTable that Configuration would produce, with the columns in
                // their shown order and without the placeholder row.
                var text = writer.CreateCsvText(CreateDataTable());
                // Import reads with the same system default encoding, so an exported file reads
                // back unchanged.
                File.WriteAllText(filePath, text, System.Text.Encoding.Default);
                // On success the message shows the file path as its text.
                MessageBox.Show(filePath, "File created successfully.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            } catch(IOException ex) {
                MessageBox.Show(ex.Message, "Failed to create file.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void ImportButton_Click(object sender, EventArgs e) {
            // The separator is asked for before the file dialog, so cancelling it opens no file
            // dialog.
            char csvSeparator = GetCsvSeparator();
            // A space means the separator dialog was cancelled, so the import stops.
            if(csvSeparator.Equals(' '))
                return;
            using (var dialog = new OpenFileDialog {
                Filter = "CSV files (*.csv)|*.csv| Txt files (*.txt)|*.txt"
            }) {
                if(dialog.ShowDialog() != DialogResult.OK)
                    return;
                var path = dialog.FileName;
                try {
                    var text = File.ReadAllText(path, System.Text.Encoding.Default);
                    var reader = new CsvReader(csvSeparator);
                    CsvDataSet dataSet;
                    // GetDataSet has already shown the parse error, so the import only stops here.
                    if(!GetDataSet(reader, text, out dataSet))
                        return;
                    if(!CheckColumnNames(dataSet.Columns))
                        return;
                    // The grid is changed only after parsing and the name check pass, so a failed
                    // import leaves the table as it was. Clearing the columns also drops the rows.
                    grid.Columns.Clear();
                    foreach(var columnName in dataSet.Columns) {
                        // Blank names are replaced with generated ones, made unique against the
                        // columns already added in this loop.
                        var name = GetColumnName(columnName);
                        grid.Columns.Add(name, name);
                    }

                    // Each row is built from dataSet[r, c] for every column index c, and Rows.Add
                    // fills the cells in column order. For example, 2 rows and 3 columns give two
                    // arrays of 3 values.
                    foreach(var row in Enumerable.Range(0, dataSet.RowCount).Select(r => Enumerable.Range(0, dataSet.Columns.Count()).Select(c => dataSet[r, c]))) {
                        grid.Rows.Add(row.ToArray());
                    }
                } catch(IOException ex) {
                    MessageBox.Show(ex.Message, "Failed to import file.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// On an ArgumentException from Parse it shows the message and returns false, with dataSet
        /// left null.
        /// </summary>
        public bool GetDataSet(CsvReader reader, string text, out CsvDataSet dataSet) {
            dataSet = null;
            try {
                dataSet = reader.Parse(text);
                return true;
            } catch(ArgumentException ex) {
                MessageBox.Show(ex.Message, "Failed to import file.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return false;
        }

        /// <summary>
        /// Empty header names from the file get a generated name.
        /// </summary>
        public string GetColumnName(string name) {
            if(string.IsNullOrEmpty(name)) {
                name = grid.Columns.Cast<DataGridViewColumn>()
                    .UniqueName("column", c => c.HeaderText, includingNumber: false);
            }
            return name;
        }

        /// <summary>
        /// Stops at the first invalid or repeated name, so only one message is shown.
        /// </summary>
        public bool CheckColumnNames(IEnumerable<string> columnNames) {
            // The names are checked before any blank name is replaced by GetColumnName, so a blank
            // header has to pass IsValidColumnName itself.
            var ret = true;
            var checkedNames = new List<string>();
            foreach (var name in columnNames) {
                if (!IsValidColumnName(name, checkedNames)) {
                    MessageBoxWrapper.Show(this, "Invalid column name: " + name, "Failed to import file.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    ret = false;
                    break;
                }
                // A name is recorded only after it passes. For ["a", "b", "a"], the third name
                // finds the first "a" and the import stops.
                checkedNames.Add(name);
            }
            return ret;
        }

        public bool IsValidColumnName(string name, List<string> columns) {
            // The name has to be a valid workflow variable name, as checked by WorkflowVariable.
            if(!WorkflowVariable.IsValidVariableName(name, true))
                return false;

            foreach (var gridColumn in columns) {
                // Names are compared with ==, so names differing only in case both pass.
                if (name == gridColumn)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Clear first so the generated name does not clash with the old columns.
        /// </summary>
        public void ResetTable() {
            // Clearing the columns also removes every row, so the table is left with one generated
            // column and no data rows.
            grid.Columns.Clear();
            var name = grid.Columns.Cast<DataGridViewColumn>()
                .UniqueName("column", c => c.HeaderText, includingNumber: false);
            grid.Columns.Add(name, name);
        }

        public char GetCsvSeparator() {
            // A space stands for "cancelled" to ImportButton_Click, so a space can never come back
            // as a chosen separator.
            char separator = ' ';
            using (var form = new CsvSeparatorListForm()) {
                if(form.ShowDialog() == DialogResult.OK) {
                    separator = form.CsvSeparatorValue;
                }
            }
            return separator;
        }

        private void deleteColumnButton_Click(object sender, EventArgs e) {
            // The grid uses CellSelect mode, so what is selected is individual cells, not whole
            // columns.
            var selectedCells = grid.SelectedCells.Cast<DataGridViewCell>().ToList();
            if (!selectedCells.Any())
                return;
            var first = selectedCells.First();
            // Deletes only when every selected cell lies in the same column.
            if (selectedCells.Skip(1).Any(c => c.ColumnIndex != first.ColumnIndex))
                return;
            // Removing the column also drops its cells from every row.
            grid.Columns.RemoveAt(first.ColumnIndex);
        }

        private void deleteRowButton_Click(object sender, EventArgs e) {
            // One row means only the placeholder is left, and it cannot be deleted.
            if (grid.Rows.Count <= 1)
                return;
            var selectedCells = grid.SelectedCells.Cast<DataGridViewCell>().ToList();
            if (!selectedCells.Any())
                return;
            var first = selectedCells.First();
            // Deletes only when every selected cell lies in the same row.
            if (selectedCells.Skip(1).Any(c => c.RowIndex != first.RowIndex))
                return;
            // grid_CellEnter keeps this button off while the current cell is in the placeholder
            // row.
            grid.Rows.RemoveAt(first.RowIndex);
        }

        private void targetTextBox_TextChanged(object sender, EventArgs e) {
            // grid.Enabled follows IsEditable through SetEditable, so OK stays off while
            // read-only.
            okButton.Enabled = targetTextBox.TextLength > 0 && grid.Enabled;
        }

        private void grid_CellEnter(object sender, DataGridViewCellEventArgs e) {
            // The last row is for adding a new row. This cannot be removed with the delete-button
            deleteRowButton.Enabled = IsEditable && e.RowIndex != grid.RowCount - 1;
        }

        /// <summary>
        /// Fires for placeholder rows too, and does not check IsEditable.
        /// </summary>
        private void grid_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e) {
            // Adding a row re-enables row deletion after the placeholder disabled it.
            deleteRowButton.Enabled = true;
        }

        /// <summary>
        /// Returns the last saved location, not the form's current one.
        /// </summary>
        public Point FormLocationPoint() {
            return Settings.Default.TableEditorLocation;
        }

        /// <summary>
        /// Disposes the designer's component container, then the form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Edit and OK buttons share one position and tab index. SetEditable shows the edit
        /// button only while the form is read-only, and OK is the AcceptButton while Cancel is the
        /// CancelButton. The grid edits a cell as soon as it is entered and lets the user reorder
        /// columns by dragging.
        /// </summary>
        private void InitializeComponent()
        {
            var dataGridViewCellStyle1 = new DataGridViewCellStyle();
            label1 = new Label();
            addColumnButton = new Button();
            deleteColumnButton = new Button();
            editButton = new Button();
            okButton = new Button();
            cancelButton = new Button();
            deleteRowButton = new Button();
            importButton = new Button();
            exportButton = new Button();
            targetTextBox = new VariableNameTextBox();
            grid = new TableEditorGrid();
            flowHelpProvider1 = new FlowHelpProvider();
            ((ISupportInitialize) (grid)).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            label1.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.Location = new Point(358, 14);
            label1.Name = "label1";
            label1.Size = new Size(110, 13);
            label1.TabIndex = 2;
            label1.Text = "Table Variable Name";
            // 
            // addColumnButton
            // 
            addColumnButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            addColumnButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            addColumnButton.Location = new Point(12, 313);
            addColumnButton.Name = "addColumnButton";
            addColumnButton.Size = new Size(83, 23);
            addColumnButton.TabIndex = 4;
            addColumnButton.Text = "Add Column";
            addColumnButton.UseVisualStyleBackColor = true;
            addColumnButton.Click += addColumnButton_Click;
            // 
            // deleteColumnButton
            // 
            deleteColumnButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            deleteColumnButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            deleteColumnButton.Location = new Point(101, 313);
            deleteColumnButton.Name = "deleteColumnButton";
            deleteColumnButton.Size = new Size(94, 23);
            deleteColumnButton.TabIndex = 6;
            deleteColumnButton.Text = "Delete Column";
            deleteColumnButton.UseVisualStyleBackColor = true;
            deleteColumnButton.Click += deleteColumnButton_Click;
            // 
            // editButton
            // 
            editButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            editButton.DialogResult = DialogResult.Retry;
            editButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            editButton.Location = new Point(534, 314);
            editButton.Name = "editButton";
            editButton.Size = new Size(75, 23);
            editButton.TabIndex = 7;
            editButton.Text = "Edit";
            editButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            okButton.DialogResult = DialogResult.OK;
            okButton.Enabled = false;
            okButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            okButton.Location = new Point(534, 314);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 7;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cancelButton.Location = new Point(615, 314);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 8;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // deleteRowButton
            // 
            deleteRowButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            deleteRowButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            deleteRowButton.Location = new Point(201, 313);
            deleteRowButton.Name = "deleteRowButton";
            deleteRowButton.Size = new Size(75, 23);
            deleteRowButton.TabIndex = 9;
            deleteRowButton.Text = "Delete Row";
            deleteRowButton.UseVisualStyleBackColor = true;
            deleteRowButton.Click += deleteRowButton_Click;
            // 
            // importButton
            // 
            importButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            importButton.Font = new Font("Segoe UI", 8.25F);
            importButton.Location = new Point(282, 313);
            importButton.Name = "importButton";
            importButton.Size = new Size(75, 23);
            importButton.TabIndex = 10;
            importButton.Text = "Import File";
            importButton.UseVisualStyleBackColor = true;
            importButton.Click += ImportButton_Click;
            // 
            // exportButton
            // 
            exportButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            exportButton.Font = new Font("Segoe UI", 8.25F);
            exportButton.Location = new Point(361, 313);
            exportButton.Name = "exportButton";
            exportButton.Size = new Size(88, 23);
            exportButton.TabIndex = 11;
            exportButton.Text = "Export to Csv";
            exportButton.UseVisualStyleBackColor = true;
            exportButton.Click += exportButton_Click;
            // 
            // targetTextBox
            // 
            targetTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            targetTextBox.BackColor = Color.White;
            targetTextBox.Concealed = false;
            targetTextBox.HasBorder = true;
            targetTextBox.Location = new Point(475, 10);
            targetTextBox.Margin = new Padding(6);
            targetTextBox.Name = "targetTextBox";
            targetTextBox.Size = new Size(215, 22);
            targetTextBox.TabIndex = 1;
            targetTextBox.VariableType = WorkflowVariable.VariableType.Table;
            // 
            // grid
            // 
            grid.AllowUserToOrderColumns = true;
            grid.AllowUserToResizeRows = false;
            grid.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            grid.BackgroundColor = Color.White;
            grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.Window;
            dataGridViewCellStyle1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle1.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            grid.DefaultCellStyle = dataGridViewCellStyle1;
            grid.EditMode = DataGridViewEditMode.EditOnEnter;
            grid.Location = new Point(13, 38);
            grid.Name = "grid";
            grid.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            grid.Size = new Size(677, 269);
            grid.TabIndex = 0;
            grid.CellEnter += grid_CellEnter;
            grid.RowsAdded += grid_RowsAdded;
            // 
            // TableEditorForm
            // 
            AcceptButton = okButton;
            AccessibleRole = AccessibleRole.MenuBar;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new Size(702, 348);
            Controls.Add(exportButton);
            Controls.Add(importButton);
            Controls.Add(deleteRowButton);
            Controls.Add(cancelButton);
            Controls.Add(editButton);
            Controls.Add(okButton);
            Controls.Add(deleteColumnButton);
            Controls.Add(addColumnButton);
            Controls.Add(label1);
            Controls.Add(targetTextBox);
            Controls.Add(grid);
            flowHelpProvider1.SetHelpKeyword(this, "reference/reference/designer/steps/table");
            Name = "TableEditorForm";
            flowHelpProvider1.SetShowHelp(this, true);
            StartPosition = FormStartPosition.CenterParent;
            Text = "TableEditorForm";
            FormClosing += TableEditorForm_OnClosing;
            Load += TableEditorForm_OnLoad;
            ResizeEnd += TableEditorForm_ResizeEnd;
            ((ISupportInitialize) (grid)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// These only forward to the Form's own properties, so setting them moves or resizes the
        /// window directly.
        /// </summary>
        int IRealignableForm.Width { get => Width; set => Width = value; }
	    int IRealignableForm.Height { get => Height; set => Height = value; }
	    Point IRealignableForm.Location { get => Location; set => Location = value; } 

	    /// <summary>
	    /// Shows the dialog without passing an owner window.
	    /// </summary>
	    DialogResult IRealignableForm.ShowDialog() {
	        return ShowDialog();
	    }
	}
}
