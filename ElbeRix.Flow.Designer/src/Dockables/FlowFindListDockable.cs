/*
 * Runs text searches against an attached workflow editor and lists each match with an icon, the
 * matched text and a description of the item. Pressing Enter in the search box, clicking the
 * button or toggling any of the three filter checkboxes calls DoSearch. DoSearch builds a
 * SearchCondition from the controls, asks Editor for results and assigns them to SearchResult,
 * which rebuilds the rows, the column widths and a "no results" row. _noResultFound is shared
 * between that setter and the resize handler, so the placeholder layout survives resizing.
 * Double-clicking a row raises ResultDoubleClick with the row's canvas item, header clicks toggle
 * the sorter, and closing is always cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.Presenter.CommonControls;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.Dockables
{
    /// <summary>
    /// Dockable panel displaying search results in a list view.
    /// Allows searching for text within the current editor.
    /// </summary>
    internal class FlowFindListDockable : FlowDockContent
    {
        /// <summary>
        /// The images matching the default items.
        /// </summary>
        private readonly List<System.Drawing.Image> _images = new List<System.Drawing.Image>();

        /// <summary>
        /// The item sorter.
        /// </summary>
        private readonly ListViewItemSorter _sorter;

        /// <summary>
        /// The search results.
        /// </summary>
        private WorkflowSearchResult[] _searchResult;

        /// <summary>
        /// Creates a new instance of the <see cref="FlowFindListDockable"/>class.
        /// </summary>
        public FlowFindListDockable()
        {
            // InitializeComponent must run first because every control used below is created
            // there.
            InitializeComponent();

            _sorter = new ListViewItemSorter();
            // With the sorter assigned, every Sort call orders rows through it, and header clicks
            // only change its column and order.
            _listView.ListViewItemSorter = _sorter;
            _searchButton.Text = "➔";
            _listView.SmallImageList = new ImageList();
            // This 1x1 bitmap takes image index 0, so rows with no matching icon show blank and
            // the loaded icons start at index 1.
            _listView.SmallImageList.Images.Add(new System.Drawing.Bitmap(1, 1));
            // Union drops duplicate names, so each name is loaded once, and _images keeps the
            // image-list order shifted by one: _images[2] is image-list index 3.
            foreach (var image in FlowElementsDockable.DefaultItems.Select(e => e.ImageName)
                .Union(new[] { "machine-read-light", "machine-read-dark", "start" }))
            {
                var img = ImageManager.GetImageBySize(image, 16);
                // The name stored in Tag is what the SearchResult setter compares an ImageItem's
                // image name against.
                img.Tag = image;
                _listView.SmallImageList.Images.Add(img);
                _images.Add(img);
            }

            _listView.Columns.Add("Text");
            _listView.Columns.Add("Item");

            _listView.MouseDoubleClick += ListViewMouseDoubleClick;

            // While the no-results row is shown, the first column stays hidden and the message
            // column fills the whole width; otherwise the width is split in half.
            _listView.Resize += (a, b) =>
                {
                    if (_noResultFound)
                    {
                        _listView.Columns[0].Width = 0;
                        _listView.Columns[1].Width = _listView.ClientSize.Width;
                        return;
                    }

                    // Floor and Ceiling make the halves add up exactly: a width of 497 gives 248
                    // and 249.
                    _listView.Columns[0].Width = (int)Math.Floor(_listView.ClientSize.Width / 2d);
                    _listView.Columns[1].Width = (int)Math.Ceiling(_listView.ClientSize.Width / 2d);
                };

            // Focusing the panel selects the previous term in the search box, so typing replaces
            // it.
            GotFocus += (a, b) => { _searchTextBox.Focus(); _searchTextBox.SelectAll(); };
        }

        private void ListViewMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // MultiSelect is off, so at most one row is selected; the no-results row has no Tag,
            // so double-clicking it passes null.
            if (_listView.SelectedItems.Count > 0)
            {
                OnResultDoubleClick(this, _listView.SelectedItems[0].Tag as CanvasItem);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="WorkflowModelControl"/> to search in. Setting it to <code>null</code>
        /// clears the current search.
        /// </summary>
        public WorkflowModelControl Editor
        {
            get { return _editor; }
            set
            {
                // Both search controls are usable only while an editor is attached.
                _searchTextBox.Enabled = _searchButton.Enabled = value != null;
                _editor = value;

                // Detaching clears the list and stored results and resets the filters to all
                // checked; each checkbox change runs a search.
                if (value == null)
                {
                    SearchResult = null;
                    _searchTextBox.Text = string.Empty;
                    // The text was cleared first, so any search triggered here gets an empty term,
                    // and with Editor null the setter returns without touching the list.
                    _assignmentsCheckBox.Checked = true;
                    _usageCheckBox.Checked = true;
                    _otherCheckBox.Checked = true;
                }
            }
        }

        /// <summary>
        /// Occurs when results a double clicked.
        /// </summary>
        public event EventHandler<CanvasItem> ResultDoubleClick;

        /// <summary>
        /// With no subscribers the null-conditional call does nothing.
        /// </summary>
        protected void OnResultDoubleClick(object sender, CanvasItem item)
        {
            ResultDoubleClick?.Invoke(sender, item);
        }

        /// <summary>
        /// Gets or sets search results.
        /// </summary>
        public IEnumerable<WorkflowSearchResult> SearchResult
        {
            get { return _searchResult; }
            set
            {
                // Undoes the header, alignment and flag changes left by a previous no-results row
                // before any new content is shown.
                _listView.HeaderStyle = ColumnHeaderStyle.Clickable;
                _listView.Columns[1].TextAlign = HorizontalAlignment.Left;
                _noResultFound = false;
                if (value == null)
                {
                    // Null stores an empty array, so the getter returns an empty sequence after a
                    // reset instead of null.
                    _searchResult = new WorkflowSearchResult[0];
                    _listView.Items.Clear();
                    return;
                }
                // Without an editor the old rows stay and the value is discarded, because every
                // row's text comes from Editor.
                if (Editor == null)
                    return;
                _listView.Items.Clear();
                // The sequence is materialized once, so it is enumerated a single time and the
                // getter returns a fixed snapshot.
                _searchResult = value.ToArray();
                try
                {
                    // BeginUpdate is paired with EndUpdate in finally, so redrawing resumes even
                    // if a text lookup throws.
                    _listView.BeginUpdate();
                    foreach (WorkflowSearchResult foundItem in _searchResult)
                    {
                        var item = foundItem.Item as CanvasItems.ImageItem;
                        int imageIndex = 0;
                        if (item != null)
                        {
                            // FindIndex returns -1 for an unknown image name, so +1 gives 0, the
                            // blank placeholder; a match at _images[0] gives index 1.
                            imageIndex = _images.FindIndex(i => item.Image.Name.Equals(i.Tag)) + 1;
                        }

                        string text = Editor.GetItemText(foundItem.Item);
                        ArrowItem foundArrow = foundItem.Item as ArrowItem;
                        if (foundArrow != null)
                        {
                            // An arrow is described by the text of its SinkItem instead of its own
                            // text.
                            text = "Arrow from \"" + Editor.GetItemText(foundArrow.SinkItem) + "\"";
                        }

                        // The canvas item kept in Tag is what the double-click handler passes on.
                        var searchItem = new ListViewItem(new string[] { foundItem.SearchMatch.TextMatch, text }, imageIndex) { Tag = foundItem.Item };
                        _listView.Items.Add(searchItem);
                    }

                    // Rows get an even column split; no rows with a typed term get the placeholder
                    // message; no rows and no term leave an empty list with the normal split.
                    if (_listView.Items.Count != 0)
                    {
                        _listView.Columns[0].Width = (int)Math.Floor(_listView.ClientSize.Width / 2d);
                        _listView.Columns[1].Width = (int)Math.Ceiling(_listView.ClientSize.Width / 2d);
                    }
                    else if (!string.IsNullOrEmpty(_searchTextBox.Text))
                    {
                        _listView.HeaderStyle = ColumnHeaderStyle.None;
                        _listView.Columns[0].Width = 0;
                        _listView.Columns[1].Width = _listView.ClientSize.Width;
                        // The empty first cell sits in the hidden column, so only the message
                        // shows, and _noResultFound tells the resize handler to keep this layout.
                        _listView.Items.Add(new ListViewItem(new string[] { "", "\nNo search results for \"" + _searchTextBox.Text + "\"" }));
                        _listView.Columns[1].TextAlign = HorizontalAlignment.Center;
                        _noResultFound = true;
                    }
                    else
                    {
                        _listView.Columns[0].Width = (int)Math.Floor(_listView.ClientSize.Width / 2d);
                        _listView.Columns[1].Width = (int)Math.Ceiling(_listView.ClientSize.Width / 2d);
                        _noResultFound = false;
                    }
                }
                finally
                {
                    // Sorting in finally puts the rows in the current sorter order after every
                    // rebuild.
                    _listView.Sort();
                    _listView.EndUpdate();
                }
            }
        }

        #region Component initialization

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            _listView = new ListView();
            _searchButton = new Button();
            _searchTextBox = new TextBox();
            _searchLabel = new Label();
            _tableLayoutPanel1 = new TableLayoutPanel();
            _usageCheckBox = new CheckBox();
            _otherCheckBox = new CheckBox();
            _assignmentsCheckBox = new CheckBox();
            _flowLayoutPanel1 = new FlowLayoutPanel();
            _flowHelpProvider = new FlowHelpProvider();
            _tableLayoutPanel1.SuspendLayout();
            _flowLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // _listView
            // 
            _listView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _listView.Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _listView.FullRowSelect = true;
            _listView.Location = new System.Drawing.Point(0, 38);
            _listView.MultiSelect = false;
            _listView.Name = "_listView";
            _listView.Size = new System.Drawing.Size(497, 223);
            _listView.TabIndex = 3;
            _listView.UseCompatibleStateImageBehavior = false;
            _listView.View = System.Windows.Forms.View.Details;
            _listView.ColumnClick += listView_ColumnClick;
            // 
            // _searchButton
            // 
            _searchButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _searchButton.Enabled = false;
            _searchButton.FlatStyle = FlatStyle.Flat;
            _searchButton.Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _searchButton.Location = new System.Drawing.Point(243, 4);
            _searchButton.Margin = new Padding(3, 4, 3, 3);
            _searchButton.Name = "_searchButton";
            _searchButton.Size = new System.Drawing.Size(20, 22);
            _searchButton.TabIndex = 2;
            _searchButton.UseVisualStyleBackColor = true;
            _searchButton.Click += invokeSearchEventHandler;
            // 
            // _searchTextBox
            // 
            _searchTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _searchTextBox.BorderStyle = BorderStyle.FixedSingle;
            _searchTextBox.Enabled = false;
            _searchTextBox.Font = new System.Drawing.Font("Segoe UI", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _searchTextBox.Location = new System.Drawing.Point(53, 3);
            _searchTextBox.Name = "_searchTextBox";
            _searchTextBox.Size = new System.Drawing.Size(184, 25);
            _searchTextBox.TabIndex = 1;
            _searchTextBox.KeyDown += searchTextBox_KeyDown;
            // 
            // _searchLabel
            // 
            _searchLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _searchLabel.AutoSize = true;
            _searchLabel.Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _searchLabel.Location = new System.Drawing.Point(3, 8);
            _searchLabel.Margin = new Padding(3, 8, 3, 0);
            _searchLabel.Name = "_searchLabel";
            _searchLabel.Size = new System.Drawing.Size(44, 13);
            _searchLabel.TabIndex = 0;
            _searchLabel.Text = "Search:";
            // 
            // _tableLayoutPanel1
            // 
            _tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _tableLayoutPanel1.ColumnCount = 4;
            _tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            _tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            _tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            _tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            _tableLayoutPanel1.Controls.Add(_usageCheckBox, 0, 0);
            _tableLayoutPanel1.Controls.Add(_otherCheckBox, 1, 0);
            _tableLayoutPanel1.Controls.Add(_assignmentsCheckBox, 0, 0);
            _tableLayoutPanel1.Controls.Add(_flowLayoutPanel1, 3, 0);
            _tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            _tableLayoutPanel1.Name = "_tableLayoutPanel1";
            _tableLayoutPanel1.RowCount = 1;
            _tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            _tableLayoutPanel1.Size = new System.Drawing.Size(497, 35);
            _tableLayoutPanel1.TabIndex = 4;
            // 
            // _usageCheckBox
            // 
            _usageCheckBox.AutoSize = true;
            _usageCheckBox.Checked = true;
            _usageCheckBox.CheckState = CheckState.Checked;
            _usageCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _usageCheckBox.Location = new System.Drawing.Point(72, 10);
            _usageCheckBox.Margin = new Padding(3, 10, 3, 3);
            _usageCheckBox.Name = "_usageCheckBox";
            _usageCheckBox.Size = new System.Drawing.Size(58, 17);
            _usageCheckBox.TabIndex = 3;
            _usageCheckBox.Text = "Usage";
            _usageCheckBox.UseVisualStyleBackColor = true;
            _usageCheckBox.CheckedChanged += invokeSearchEventHandler;
            // 
            // _otherCheckBox
            // 
            _otherCheckBox.AutoSize = true;
            _otherCheckBox.Checked = true;
            _otherCheckBox.CheckState = CheckState.Checked;
            _otherCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _otherCheckBox.Location = new System.Drawing.Point(136, 10);
            _otherCheckBox.Margin = new Padding(3, 10, 3, 3);
            _otherCheckBox.Name = "_otherCheckBox";
            _otherCheckBox.Size = new System.Drawing.Size(56, 17);
            _otherCheckBox.TabIndex = 1;
            _otherCheckBox.Text = "Other";
            _otherCheckBox.UseVisualStyleBackColor = true;
            _otherCheckBox.CheckedChanged += invokeSearchEventHandler;
            // 
            // _assignmentsCheckBox
            // 
            _assignmentsCheckBox.AutoSize = true;
            _assignmentsCheckBox.Checked = true;
            _assignmentsCheckBox.CheckState = CheckState.Checked;
            _assignmentsCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _assignmentsCheckBox.Location = new System.Drawing.Point(3, 10);
            _assignmentsCheckBox.Margin = new Padding(3, 10, 3, 3);
            _assignmentsCheckBox.Name = "_assignmentsCheckBox";
            _assignmentsCheckBox.Size = new System.Drawing.Size(63, 17);
            _assignmentsCheckBox.TabIndex = 0;
            _assignmentsCheckBox.Text = "Assign";
            _assignmentsCheckBox.UseVisualStyleBackColor = true;
            _assignmentsCheckBox.CheckedChanged += invokeSearchEventHandler;
            // 
            // _flowLayoutPanel1
            // 
            _flowLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _flowLayoutPanel1.AutoSize = true;
            _flowLayoutPanel1.Controls.Add(_searchButton);
            _flowLayoutPanel1.Controls.Add(_searchTextBox);
            _flowLayoutPanel1.Controls.Add(_searchLabel);
            _flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            _flowLayoutPanel1.Location = new System.Drawing.Point(228, 3);
            _flowLayoutPanel1.Name = "_flowLayoutPanel1";
            _flowLayoutPanel1.Size = new System.Drawing.Size(266, 29);
            _flowLayoutPanel1.TabIndex = 2;
            // 
            // FlowFindListDockable
            // 
            ClientSize = new System.Drawing.Size(497, 261);
            DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
            Controls.Add(_tableLayoutPanel1);
            Controls.Add(_listView);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _flowHelpProvider.SetHelpKeyword(this, "flow-studio/applications/find");
            Name = "FlowFindListDockable";
            _flowHelpProvider.SetShowHelp(this, true);
            ShowIcon = false;
            Text = "Find";
            _tableLayoutPanel1.ResumeLayout(false);
            _tableLayoutPanel1.PerformLayout();
            _flowLayoutPanel1.ResumeLayout(false);
            _flowLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Do a search for a given <paramref name="searchTerm"/>.
        /// </summary>
        public void SearchForTerm(SearchCondition searchTerm)
        {
            // Changing a checkbox fires CheckedChanged and runs DoSearch with the new text already
            // set; the final call makes sure a search runs even when no checkbox changed.
            _searchTextBox.Text = searchTerm.SearchTerm;
            _assignmentsCheckBox.Checked = searchTerm.Assignments;
            _usageCheckBox.Checked = searchTerm.Usage;
            _otherCheckBox.Checked = searchTerm.Other;
            DoSearch();
        }

        /// <summary>
        /// Performs search with conditions from <see cref="SearchCondition"/>.
        /// </summary>
        private void DoSearch()
        {
            var searchTerm = _searchTextBox.Text;
            SearchCondition condition = new SearchCondition(searchTerm, _assignmentsCheckBox.Checked, _usageCheckBox.Checked, _otherCheckBox.Checked);
            // A blank or whitespace term gives an empty result without asking the editor; a
            // whitespace-only term still shows the placeholder, because its text is not empty.
            // With no editor, the null result clears the list.
            SearchResult = string.IsNullOrWhiteSpace(searchTerm) ? Enumerable.Empty<WorkflowSearchResult>() : Editor?.GetSearchResult(condition);
        }

        /// <summary>
        /// Handles the KeyDown event of the search text box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void searchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Return runs the search, and marking the key handled and suppressed keeps the key
                // press from reaching the text box.
                DoSearch();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking the current sort column flips its direction; clicking another column starts
            // ascending.
            if (e.Column == _sorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                _sorter.Order = _sorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                _sorter.SortColumn = e.Column;
                _sorter.Order = SortOrder.Ascending;
            }
            _listView.Sort(); // Perform the sort with these new sort options.
        }

        /// <summary>
        /// The search button and all three filter checkboxes use this handler.
        /// </summary>
        private void invokeSearchEventHandler(object sender, EventArgs e)
        {
            DoSearch();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling every close request keeps this panel and its current results and filters
            // for later reuse.
            e.Cancel = true;
        }

        #region Fields

        private WorkflowModelControl _editor;
        private Label _searchLabel;
        private TextBox _searchTextBox;
        private Button _searchButton;
        private ListView _listView;
        private TableLayoutPanel _tableLayoutPanel1;
        private CheckBox _otherCheckBox;
        private CheckBox _assignmentsCheckBox;
        private FlowLayoutPanel _flowLayoutPanel1;
        private CheckBox _usageCheckBox;
        private FlowHelpProvider _flowHelpProvider;
        /// <summary>
        /// True only while the single no-results placeholder row is shown.
        /// </summary>
        private bool _noResultFound;

        #endregion
    }
}
