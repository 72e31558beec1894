/*
 * Lists Problems in a two-column details ListView showing a description and the related item, with
 * an error icon for blockers and a warning icon otherwise. Clicking a column header sorts by it,
 * and double-clicking a row raises ErrorDoubleClick with that row's Problem. An editor must be
 * attached before problems are set, because workflow problems get their item names from
 * WorkflowEditor. Closing is cancelled so the list stays alive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.Presenter.CommonControls;

namespace ElbeRix.Flow.Designer.Dockables
{
    /// <summary>
    /// Describes a type of dockable used for showing <see cref="Problem"/>s.
    /// </summary>
    class FlowErrorListDockable : FlowDockContent
    {
        /// <summary>
        /// Loads the icons once per process; they are added to each list's image list in order, so
        /// index 0 is error and 1 is warning.
        /// </summary>
        static FlowErrorListDockable()
        {
            ErrorIcon = ImageManager.GetImage("Images.Icons", "error.png");
            WarningIcon = ImageManager.GetImage("Images.Icons", "warning.png");
        }

        private static Image ErrorIcon { get; set; }

        private static Image WarningIcon { get; set; }

        /// <summary>
        /// Describes an event args type that will be used for the 
        /// <see cref="FlowErrorListDockable.ErrorDoubleClick"/> event.
        /// </summary>
        public class ErrorListViewDoubleClickEventArgs : EventArgs
        {
            public Problem Problem { get; set; }
        }
        private readonly ListView listView;
        private IReadOnlyCollection<Problem> problems;
        private readonly ListViewItemSorter sorter;
        private FlowHelpProvider flowHelpProvider1;

        /// <summary>
        /// Creates a new flow error list dockable.
        /// </summary>
        public FlowErrorListDockable()
        {
            this.InitializeComponent();

            // The list is built in code after InitializeComponent and fills the whole dockable.
            listView = new ListView { Dock = DockStyle.Fill };

            sorter = new ListViewItemSorter();
            listView.ListViewItemSorter = sorter;
            listView.ColumnClick += listView_ColumnClick;

            Controls.Add(listView);

            listView.Font = new Font("Segoe UI", 8.25f);
            listView.SmallImageList = new ImageList();
            // Every row image is sized to the error icon.
            listView.SmallImageList.ImageSize = ErrorIcon.Size;
            listView.View = View.Details;
            listView.SmallImageList.Images.Add(ErrorIcon);
            listView.SmallImageList.Images.Add(WarningIcon);
            listView.FullRowSelect = true;
            listView.Columns.Add("Description");
            listView.Columns.Add("Item");
            listView.AllowColumnReorder = false;
            listView.MouseDoubleClick += new MouseEventHandler(ListViewMouseDoubleClick);

            listView.Resize += (a, b) =>
            {
                    // Splits the client width in half, with any odd pixel going to the second
                    // column: a width of 301 gives 150 and 151.
                    listView.Columns[0].Width = (int)System.Math.Floor(listView.ClientSize.Width / 2.0);
                    listView.Columns[1].Width = (int)System.Math.Ceiling(listView.ClientSize.Width / 2.0);
            };
        }


        private void ListViewMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only the first selected row is reported; a Tag that is not a Problem gives a null
            // Problem.
            if (listView.SelectedItems.Count > 0)
            {
                OnErrorDoubleClick(this,
                    new ErrorListViewDoubleClickEventArgs
                    {
                        Problem = listView.SelectedItems[0].Tag as Problem
                    });
            }
        }

        /// <summary>
        /// Sets the module editor user interface associated with this problem dockable.
        /// </summary>
        public void SetEditorModuleEditor(ModuleEditorControl moduleEditor)
        {
            // Only one editor is attached at a time; setting one clears the other.
            WorkflowEditor = null;
            ModuleEditor = moduleEditor;
        }

        /// <summary>
        /// Sets the workflow editor user interface associated with this problem dockable.
        /// </summary>
        public void SetEditorWorkflowEditor(WorkflowModelControl workflowEditor)
        {
            WorkflowEditor = workflowEditor;
            ModuleEditor = null;
        }

        public ModuleEditorControl ModuleEditor { get; private set; }

        public WorkflowModelControl WorkflowEditor { get; private set; }

        /// <summary>
        /// Occurs when the user double clicks on an error message in the <see cref="Problem"/> dockable.
        /// </summary>
        public event EventHandler<ErrorListViewDoubleClickEventArgs> ErrorDoubleClick;

        protected void OnErrorDoubleClick(object sender, ErrorListViewDoubleClickEventArgs args)
        {
            // Copying the delegate to a local lets the null check and the call use the same value.
            var handler = ErrorDoubleClick;
            handler?.Invoke(sender, args);
        }

        /// <summary>
        /// Hints a certain violation, by painting a list item a different color.
        /// </summary>
        public void HintItem(Canvas.Items.BoundedItem item)
        {
            // Expects every listed problem to be a WorkflowProblem; the direct cast throws for any
            // other type.
            foreach (var i in listView.Items.Cast<ListViewItem>())
            {
                var v = (WorkflowProblem)i.Tag;

                // Each call repaints every row, so the previous hint is cleared when a new item is
                // hinted.
                i.BackColor = v.ImageItemOrNull == item ? Color.Wheat : Color.White;
            }
        }

        public IEnumerable<Problem> Problems
        {
            get => this.problems;

            set
            {
                // Old rows are removed even when the new value is null.
                listView.Items.Clear();

                if (value == null)
                {
                    // Null becomes an empty array, so the getter never returns null after a set.
                    this.problems = Array.Empty<WorkflowProblem>();
                    return;
                }

                // Takes a snapshot, so later changes to the source sequence are not shown.
                this.problems = value.ToArray();

                foreach (var v in this.problems)
                {
                    var nameOfItem = "";

                    if (v is WorkflowProblem wv)
                    {
                        // Reads WorkflowEditor, which is null unless SetEditorWorkflowEditor was
                        // called.
                        nameOfItem = WorkflowEditor.GetItemText(wv.ImageItemOrNull);

                        if (wv.SearchCondition != null)
                        {
                            // A problem with a search condition shows a prompt instead of the item
                            // name.
                            nameOfItem = "(Click to Search)";
                        }
                    }

                    // Image index 0 (error) marks blockers and 1 (warning) everything else; the
                    // Tag keeps the problem for the double-click and hint handlers.
                    var item = new ListViewItem([v.Text, nameOfItem], !v.IsBlocker ? 1 : 0) { Tag = v };
                    listView.Items.Add(item);
                }
            }
        }

        private void InitializeComponent()
        {
            this.flowHelpProvider1 = new FlowHelpProvider();
            this.SuspendLayout();
            // 
            // FlowErrorListDockable
            // 
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.DockAreas = global::WeifenLuo.WinFormsUI.Docking.DockAreas.Float | global::WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | global::WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight | global::WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop | global::WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.flowHelpProvider1.SetHelpKeyword(this, "flow-studio/applications/problems");
            this.Name = "FlowErrorListDockable";
            this.flowHelpProvider1.SetShowHelp(this, true);
            this.ShowIcon = false;
            this.Text = "Problems";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Clicking the current sort column flips its order; clicking another column sorts it
        /// ascending. For example, two clicks on Description give ascending, then descending.
        /// </summary>
        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == sorter.SortColumn)
            {
                sorter.Order = sorter.Order == SortOrder.Ascending
                    ? SortOrder.Descending
                    : SortOrder.Ascending;
            }
            else
            {
                sorter.SortColumn = e.Column;
                sorter.Order = SortOrder.Ascending;
            }

            listView.Sort();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is always cancelled, so this instance and its list survive.
            e.Cancel = true;
            return;
        }
    }
}
