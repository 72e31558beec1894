/*
 * Edits a translation phrasebook in a grid. Bind turns the container's Phrasebook into a DataTable
 * with a name column, a default column and one column per language, shown through a BindingSource
 * that the search box filters. OK rejects duplicate names and then invalid names, converts the
 * table back with Fill and stores it and the language list in the container. The Languages button
 * round-trips the table through Fill to rebuild the grid. Bind must run before the form is used,
 * since the handlers read what it creates.
 */
using Engine.Scripting2;
using Engine.Scripting2.I18N;
using ElbeRix.Framework.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Translations
{
	public class PhrasebookForm : Form
	{
		/// <summary>
		/// These are working copies: edits stay in _table and _languages and reach _trans only when
		/// OK succeeds, so Cancel leaves the container unchanged.
		/// </summary>
		DataTable _table;
		BindingSource _bindingSource;
		TranslationContainer _trans;
		IReadOnlyCollection<string> _languages;

		public PhrasebookForm()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			grid.SelectionChanged += Grid_SelectionChanged;
			deleteButton.Click += DeleteButton_Click;
			searchTextBox.TextChanged += SearchTextBox_TextChanged;
		}

		private void SearchTextBox_TextChanged(object sender, EventArgs e)
		{
			string text = searchTextBox.Text;
			if (string.IsNullOrWhiteSpace(text))
			{
				_bindingSource.RemoveFilter();
				return;
			}

			// Each string column gets a LIKE test and the tests are joined with OR, so a row shows
			// when any of its cells contains the text. For example, a'b yields [name] LIKE
			// '%a''b%' OR [default] LIKE '%a''b%' and so on.
			var filterExpressions = new List<string>();
			foreach (DataColumn column in _table.Columns)
			{
				if (column.DataType == typeof(string))
				{
					string escaped = EscapeLikeValue(text);
					filterExpressions.Add($"[{column.ColumnName.Replace("]", @"\]")}] LIKE '%{escaped}%'");
				}
			}
			_bindingSource.Filter = string.Join(" OR ", filterExpressions);
		}

		/// <summary>
		/// Makes the text literal inside a DataColumn LIKE pattern: *, %, [ and ] are wrapped in
		/// brackets and single quotes are doubled, so 50% becomes 50[%].
		/// </summary>
		private static string EscapeLikeValue(string value)
		{
			var builder = new System.Text.StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c == '*' || c == '%' || c == '[' || c == ']')
				{
					builder.Append('[').Append(c).Append(']');
				}
				else if (c == '\'')
				{
					builder.Append("''");
				}
				else
				{
					builder.Append(c);
				}
			}
			return builder.ToString();
		}

		private int? SelectedRowIndex
		{
			get
			{
				// The grid allows one selected cell at a time, so the first one decides. No
				// selection, or an index past the table's rows, gives null.
				if (grid.SelectedCells.Count <= 0)
				{
					return null;
				}
				var rowIndex = grid.SelectedCells[0].RowIndex;
				if (rowIndex < 0 ||
					rowIndex >= _table.Rows.Count)
				{
					return null;
				}
				return rowIndex;
			}
		}

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			var rowIndex = SelectedRowIndex;
			if (!rowIndex.HasValue)
			{
				return;
			}

			// The row is taken from the bound item rather than by index, because the search filter
			// changes which rows the grid shows. A Detached row is one still being added.
			var row = (grid.Rows[rowIndex.Value].DataBoundItem as DataRowView)?.Row;
			if (row is null || row.RowState == DataRowState.Detached)
			{
				return;
			}

			// Rows.Remove drops the row outright rather than marking it Deleted, so Fill and the
			// name checks no longer see it.
			_table.Rows.Remove(row);
			grid.ClearSelection();
			deleteButton.Enabled = false;
		}

		private void Grid_SelectionChanged(object sender, EventArgs e)
		{
			deleteButton.Enabled = SelectedRowIndex.HasValue;
		}

		public void Bind(TranslationContainer trans)
		{
			_trans = trans;
			_languages = trans.Languages;
			BindGrid(trans.Phrasebook, trans.Languages);
		}

		private void BindGrid(Phrasebook phrasebook, IReadOnlyCollection<string> languages)
		{
			// Column order is fixed: name, then default (the * message), then the languages by
			// code. The header and wrap code below depends on these positions.
			DataTable ToDataSet(Phrasebook h, IReadOnlyCollection<string> i)
			{
				var table = new DataTable();
				table.Columns.Add("name", typeof(string));
				table.Columns.Add("default", typeof(string));
				foreach (var language in i)
				{
					table.Columns.Add(language, typeof(string));
				}

				foreach (var phrase in h.Phrases)
				{
					var row = table.NewRow();
					row["name"] = phrase.Key;
					row["default"] = phrase.Value.GetMessageOrEmpty("*");
					foreach (var language in i)
					{
						row[language] = phrase.Value.GetMessageOrEmpty(language);
					}
					table.Rows.Add(row);
				}

				return table;
			}

			_table = ToDataSet(phrasebook, languages);
			_bindingSource = new BindingSource();
			_bindingSource.DataSource = _table;
			grid.DataSource = _bindingSource;

			grid.Columns[0].HeaderText = "Name";
			grid.CellValidating += Grid_CellValidating;

			grid.Columns[1].HeaderText = "Default";

			for (var i = 1; i < grid.ColumnCount; i++)
			{
				grid.Columns[i].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
			}

			for (var i = 2; i < grid.ColumnCount; i++)
			{
				// A language code that the lookup does not know keeps its code as the header.
				var language = Language.GetLanguage(_table.Columns[i].ColumnName);
				if (language is not null)
				{
					grid.Columns[i].HeaderText = language.Name;
				}
			}
		}

		private void Grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// Only validate the Name column (index 0)
			if (e.ColumnIndex > 0)
			{
				return;
			}

			// An invalid name only gets an error mark here. The edit is not cancelled, and OK
			// catches it through FindFirstInvalidPhraseNameIndex.
			if (!ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable.IsValidVariableName((string)e.FormattedValue, false))
			{
				grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = "Invalid phrase name.";
				return;
			}

			grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = string.Empty;
		}

		/// <summary>
		/// Rows with an empty name are skipped. The default column becomes the * entry, each other
		/// column is stored under its own name, and null cells are read as empty text.
		/// </summary>
		public static Phrasebook Fill(DataTable table)
		{
			var map = new Dictionary<string, Phrase>();
			foreach (var entry in table.Rows.Cast<DataRow>())
			{
				var dic = new Dictionary<string, string>();

				var key = entry["name"].ToString();
				if (key is null or "")
				{
					continue;
				}

				foreach (DataColumn column in table.Columns)
				{
					if (column.ColumnName == "name")
					{
						continue;
					}

					string language = column.ColumnName;
					if (language == "default")
					{
						language = "*";
					}
					var v = entry[column].ToString();
					dic.Add(language, v);
				}

				// Dictionary.Add throws ArgumentException on a repeated name, which is why callers
				// run FindFirstDuplicateKeyIndex first.
				map.Add(key, new Phrase(key, "", dic));
			}
			return new Phrasebook(map);
		}

		/// <summary>
		/// Returns the zero-based index of the first row whose Name value is
		/// a duplicate of an earlier row's, or null if there are no duplicates.
		/// </summary>
		private int? FindFirstDuplicateKeyIndex()
		{
			var seen = new HashSet<string>();
			for (int i = 0; i < _table.Rows.Count; i++)
			{
				var key = _table.Rows[i]["name"].ToString();
				// Empty names are ignored, matching Fill. The comparison is case-sensitive, so the
				// names a, b, a return 2, while A and a both pass.
				if (string.IsNullOrEmpty(key))
				{
					continue;
				}
				if (seen.Contains(key))
				{
					return i;
				}
				seen.Add(key);
			}
			return null;
		}

		private int? FindFirstInvalidPhraseNameIndex()
		{
			for (int i = 0; i < _table.Rows.Count; i++)
			{
				var key = _table.Rows[i]["name"].ToString();
				if (!string.IsNullOrEmpty(key) && !ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable.IsValidVariableName(key, false))
				{
					return i;
				}
			}
			return null;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// A row still being typed in joins the table only when its edit ends.
			_bindingSource.EndEdit();
			// Duplicates are checked before invalid names, and only the first problem found is
			// reported and selected.
			var duplicateRowIndex = FindFirstDuplicateKeyIndex();
			if (duplicateRowIndex is not null)
			{
				MessageBox.Show(
					$"Duplicate phrase name found: '{_table.Rows[duplicateRowIndex.Value]["name"]}'. Please fix it before saving.",
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				SelectGridRowOf(duplicateRowIndex.Value);
				return;
			}

			var invalidNameRowIndex = FindFirstInvalidPhraseNameIndex();
			if (invalidNameRowIndex is not null)
			{
				MessageBox.Show(
					$"Invalid phrase name found: '{_table.Rows[invalidNameRowIndex.Value]["name"]}'. Please fix it before saving.",
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				SelectGridRowOf(invalidNameRowIndex.Value);
				return;
			}

			// The phrasebook is set before the languages, and only SetPhrasebook raises Changed,
			// so its handlers still see the previous language list.
			_trans.SetPhrasebook(Fill(_table));
			_trans.SetLanguages(_languages);
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// The grid shows the binding source's rows (sorted or filtered by the search), so the table
		/// row is found by its bound item; a row the search hides is not highlighted.
		/// </summary>
		private void SelectGridRowOf(int tableRowIndex)
		{
			grid.ClearSelection();
			var gridRow = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (r.DataBoundItem as DataRowView)?.Row == _table.Rows[tableRowIndex]);
			if (gridRow is not null)
			{
				gridRow.Selected = true;
			}
		}

		private void langButton_Click(object sender, EventArgs e)
		{
			_bindingSource.EndEdit();
			// Fill below throws on a repeated name, so duplicates are refused first, as OK does.
			var duplicateRowIndex = FindFirstDuplicateKeyIndex();
			if (duplicateRowIndex is not null)
			{
				MessageBox.Show(
					$"Duplicate phrase name found: '{_table.Rows[duplicateRowIndex.Value]["name"]}'. Please fix it before changing languages.",
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return;
			}
			// Only duplicates are refused here. Invalid names are carried into the rebuilt grid
			// and caught later by OK.
			using var form = new LanguageListForm();
			form.Bind(_languages);
			if (form.ShowDialog() == DialogResult.OK)
			{
				_languages = form.GetSelectedLanguages();
				// The new table holds only the name, default and chosen language columns, so text
				// for a removed language is gone once OK runs Fill.
				BindGrid(Fill(_table), _languages);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing &&
				components is not null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PhrasebookForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.grid = new System.Windows.Forms.DataGridView();
            this.langButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.searchTextBox = new ElbeRix.Controls.SearchTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cancelButton.Location = new System.Drawing.Point(688, 390);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.okButton.Location = new System.Drawing.Point(607, 390);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // grid
            // 
            this.grid.AllowUserToResizeRows = false;
            this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.grid.Location = new System.Drawing.Point(0, 47);
            this.grid.MultiSelect = false;
            this.grid.Name = "grid";
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grid.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.grid.Size = new System.Drawing.Size(775, 325);
            this.grid.StandardTab = true;
            this.grid.TabIndex = 3;
            // 
            // langButton
            // 
            this.langButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.langButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.langButton.Location = new System.Drawing.Point(13, 390);
            this.langButton.Name = "langButton";
            this.langButton.Size = new System.Drawing.Size(123, 23);
            this.langButton.TabIndex = 4;
            this.langButton.Text = "Languages...";
            this.langButton.UseVisualStyleBackColor = true;
            this.langButton.Click += new System.EventHandler(this.langButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.deleteButton.FlatAppearance.BorderSize = 0;
            this.deleteButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.deleteButton.Image = ((System.Drawing.Image)(resources.GetObject("deleteButton.Image")));
            this.deleteButton.Location = new System.Drawing.Point(739, 12);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(24, 23);
            this.deleteButton.TabIndex = 5;
            this.deleteButton.UseVisualStyleBackColor = true;
            // 
            // searchTextBox
            // 
            this.searchTextBox.BackColor = System.Drawing.Color.White;
            this.searchTextBox.Location = new System.Drawing.Point(12, 12);
            this.searchTextBox.Name = "searchTextBox";
            this.searchTextBox.Size = new System.Drawing.Size(185, 24);
            this.searchTextBox.TabIndex = 6;
            // 
            // PhrasebookForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(775, 425);
            this.Controls.Add(this.searchTextBox);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.langButton);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "PhrasebookForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Phrases and Languages";
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components;
		private Button cancelButton;
		private Button okButton;
		private DataGridView grid;
		private Button langButton;
		private Button deleteButton;
		private ElbeRix.Controls.SearchTextBox searchTextBox;
		#endregion
	}
}
