// Stand-in for Aga.Controls.Tree.TreeViewAdv (Aga.Controls is not served for net48): a tree view
// on Windows Forms whose rows are drawn by node controls, reading its nodes from an ITreeModel.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
    public class TreeViewAdv : Control
    {
        private const int Indent = 16;
        /// <summary>
        /// Only a vertical scroll bar exists in this stub, so content wider than the client area is
        /// cut off, while Aga.Controls also scrolls horizontally.
        /// </summary>
        private readonly VScrollBar scrollBar = new VScrollBar { Dock = DockStyle.Right, Visible = false };
        private readonly ToolTip toolTip = new ToolTip();
        private readonly List<TreeNodeAdv> selection = new List<TreeNodeAdv>();
        private List<TreeNodeAdv> rows = new List<TreeNodeAdv>();
        private ITreeModel model;
        private TreeNodeAdv hoverNode;
        private Point dragStart;
        private int updateCount;

        public TreeViewAdv()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            this.Root = new TreeNodeAdv(this, null) { IsLeaf = false };
            var controls = new ObservableCollection<NodeControl>();
            controls.CollectionChanged += (s, e) =>
            {
                foreach (var control in e.NewItems?.OfType<NodeControl>() ?? Enumerable.Empty<NodeControl>())
                {
                    control.Parent = this;
                }

                this.Invalidate();
            };
            this.NodeControls = controls;
            this.scrollBar.ValueChanged += (s, e) => this.Invalidate();
            this.Controls.Add(this.scrollBar);
            this.BackColor = SystemColors.Window;
        }

        public event EventHandler SelectionChanged;

        public event ItemDragEventHandler ItemDrag;

        public event EventHandler<TreeNodeAdvMouseEventArgs> NodeMouseClick;

        public event EventHandler<TreeNodeAdvMouseEventArgs> NodeMouseDoubleClick;

        public event EventHandler<TreeViewRowDrawEventArgs> RowDraw;

        public event EventHandler<TreeViewAdvEventArgs> MouseHoverNodeChanged;

        public event EventHandler<TreeViewAdvEventArgs> Expanding;

        public event EventHandler<TreeViewAdvEventArgs> Expanded;

        public Collection<NodeControl> NodeControls { get; }

        public TreeNodeAdv Root { get; }

        public ITreeModel Model
        {
            get { return this.model; }
            set
            {
                if (this.model != null)
                {
                    this.model.StructureChanged -= this.OnModelStructureChanged;
                    this.model.NodesChanged -= this.OnModelNodesChanged;
                    this.model.NodesInserted -= this.OnModelStructureChanged;
                    this.model.NodesRemoved -= this.OnModelStructureChanged;
                }

                this.model = value;
                if (this.model != null)
                {
                    this.model.StructureChanged += this.OnModelStructureChanged;
                    this.model.NodesChanged += this.OnModelNodesChanged;
                    // Insertions and removals are handled like a structure change here, reading
                    // the whole subtree under the event's path again. Aga.Controls adds or removes
                    // just the children the event names.
                    this.model.NodesInserted += this.OnModelStructureChanged;
                    this.model.NodesRemoved += this.OnModelStructureChanged;
                }

                this.selection.Clear();
                this.Root.ClearChildren();
                this.Root.ChildrenLoaded = false;
                this.LoadChildren(this.Root);
                this.OnLayoutChanged();
            }
        }

        public Func<object, bool> NodeFilter { get; set; }

        public IToolTipProvider DefaultToolTipProvider { get; set; }

        public bool ShowNodeToolTips { get; set; }

        public bool ShowPlusMinus { get; set; } = true;

        /// <summary>
        /// ShowLines is never read in this stub, so no lines joining nodes to their parents are
        /// drawn, unlike Aga.Controls when it is set.
        /// </summary>
        public bool ShowLines { get; set; } = true;

        public Color LineColor { get; set; } = SystemColors.ControlDark;

        public Color DragDropMarkColor { get; set; } = Color.Black;

        public float DragDropMarkWidth { get; set; } = 3f;

        public bool FullRowSelect { get; set; }

        public Color FullRowSelectActiveColor { get; set; } = SystemColors.Highlight;

        public Color FullRowSelectInactiveColor { get; set; } = SystemColors.InactiveBorder;

        public int RowHeight { get; set; } = 16;

        public BorderStyle BorderStyle { get; set; }

        public int ColumnHeaderHeight { get; set; }

        /// <summary>
        /// UseColumns is never read here: no column header or column cells are drawn, and rows are
        /// offset by ColumnHeaderHeight alone. Aga.Controls lays rows out in columns under a header
        /// when UseColumns is set.
        /// </summary>
        public bool UseColumns { get; set; }

        /// <summary>
        /// LoadOnDemand is never read here: children are always read from the model on first
        /// expand, while Aga.Controls reads the whole tree at once when it is false.
        /// </summary>
        public bool LoadOnDemand { get; set; } = true;

        public TreeSelectionMode SelectionMode { get; set; }

        public DropPosition DropPosition { get; set; }

        /// <summary>
        /// Every node read so far, depth first, whether shown or collapsed away.
        /// </summary>
        public IEnumerable<TreeNodeAdv> AllNodes => Descendants(this.Root);

        public TreeNodeAdv SelectedNode
        {
            get { return this.selection.FirstOrDefault(); }
            set
            {
                this.ClearSelectionSilently();
                if (value != null)
                {
                    this.selection.Add(value);
                    value.SetSelectedSilently(true);
                    this.EnsureVisible(value);
                }

                this.RaiseSelectionChanged();
            }
        }

        public ReadOnlyCollection<TreeNodeAdv> SelectedNodes => this.selection.AsReadOnly();

        public void BeginUpdate()
        {
            this.updateCount++;
        }

        public void EndUpdate()
        {
            if (this.updateCount > 0 && --this.updateCount == 0)
            {
                this.OnLayoutChanged();
            }
        }

        public void ExpandAll()
        {
            this.Root.ExpandAll();
        }

        public void CollapseAll()
        {
            foreach (var node in this.Root.Children)
            {
                node.CollapseAll();
            }
        }

        public void ClearSelection()
        {
            this.ClearSelectionSilently();
            this.RaiseSelectionChanged();
        }

        /// <summary>
        /// Expands every parent of the node and scrolls it into view.
        /// </summary>
        public void EnsureVisible(TreeNodeAdv node)
        {
            if (node == null)
            {
                return;
            }

            for (var parent = node.Parent; parent != null && parent != this.Root; parent = parent.Parent)
            {
                if (!parent.IsExpanded)
                {
                    parent.Expand();
                }
            }

            var row = this.rows.IndexOf(node);
            if (row < 0 || !this.scrollBar.Visible)
            {
                return;
            }

            var visibleRows = Math.Max(1, this.ClientSize.Height / this.RowHeight);
            if (row < this.scrollBar.Value)
            {
                this.scrollBar.Value = row;
            }
            else if (row >= this.scrollBar.Value + visibleRows)
            {
                this.scrollBar.Value = Math.Min(this.scrollBar.Maximum, row - visibleRows + 1);
            }
        }

        /// <summary>
        /// The node whose model path is given, reading children on the way; null when not found.
        /// </summary>
        public TreeNodeAdv FindNode(TreePath path)
        {
            var node = this.Root;
            foreach (var tag in path.FullPath)
            {
                this.LoadChildren(node);
                node = node.Children.FirstOrDefault(n => Equals(n.Tag, tag));
                if (node == null)
                {
                    return null;
                }
            }

            return node;
        }

        public TreeNodeAdv FindNodeByTag(object tag)
        {
            return this.AllNodes.FirstOrDefault(n => Equals(n.Tag, tag));
        }

        public TreeNodeAdv GetNodeAt(Point point)
        {
            var row = this.scrollBar.Value + (point.Y - this.ColumnHeaderHeight) / this.RowHeight;
            return point.Y >= this.ColumnHeaderHeight && row >= 0 && row < this.rows.Count ? this.rows[row] : null;
        }

        internal void LoadChildren(TreeNodeAdv parent)
        {
            if (parent.ChildrenLoaded || this.model == null)
            {
                return;
            }

            parent.ChildrenLoaded = true;
            var path = this.GetPath(parent);
            var children = this.model.GetChildren(path);
            if (children == null)
            {
                return;
            }

            foreach (var tag in children)
            {
                if (this.NodeFilter != null && !this.NodeFilter(tag))
                {
                    continue;
                }

                var child = new TreeNodeAdv(this, tag);
                parent.AddChild(child);
                child.IsLeaf = this.model.IsLeaf(new TreePath(path, tag));
            }
        }

        internal void OnExpanding(TreeNodeAdv node)
        {
            this.Expanding?.Invoke(this, new TreeViewAdvEventArgs(node));
        }

        internal void OnExpanded(TreeNodeAdv node)
        {
            this.Expanded?.Invoke(this, new TreeViewAdvEventArgs(node));
        }

        internal void OnLayoutChanged()
        {
            if (this.updateCount > 0)
            {
                return;
            }

            this.rows = new List<TreeNodeAdv>();
            this.AddVisibleRows(this.Root);
            for (var i = 0; i < this.rows.Count; i++)
            {
                this.rows[i].Row = i;
            }

            var visibleRows = Math.Max(1, (this.ClientSize.Height - this.ColumnHeaderHeight) / Math.Max(1, this.RowHeight));
            this.scrollBar.Visible = this.rows.Count > visibleRows;
            this.scrollBar.Maximum = Math.Max(0, this.rows.Count - 1);
            this.scrollBar.LargeChange = visibleRows;
            if (this.scrollBar.Value > Math.Max(0, this.rows.Count - visibleRows))
            {
                this.scrollBar.Value = Math.Max(0, this.rows.Count - visibleRows);
            }

            this.Invalidate();
        }

        internal void OnNodeSelectionChanged(TreeNodeAdv node)
        {
            if (node.IsSelected)
            {
                if (this.SelectionMode == TreeSelectionMode.Single)
                {
                    foreach (var other in this.selection.Where(n => n != node).ToList())
                    {
                        other.SetSelectedSilently(false);
                        this.selection.Remove(other);
                    }
                }

                if (!this.selection.Contains(node))
                {
                    this.selection.Add(node);
                }
            }
            else
            {
                this.selection.Remove(node);
            }

            this.RaiseSelectionChanged();
        }

        private static IEnumerable<TreeNodeAdv> Descendants(TreeNodeAdv node)
        {
            foreach (var child in node.Children)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        private TreePath GetPath(TreeNodeAdv node)
        {
            var path = new List<object>();
            for (var current = node; current != null && current != this.Root; current = current.Parent)
            {
                path.Insert(0, current.Tag);
            }

            return new TreePath(path.ToArray());
        }

        private void AddVisibleRows(TreeNodeAdv parent)
        {
            foreach (var child in parent.Children)
            {
                if (child.IsHidden)
                {
                    continue;
                }

                this.rows.Add(child);
                if (child.IsExpanded)
                {
                    this.AddVisibleRows(child);
                }
            }
        }

        private void ClearSelectionSilently()
        {
            foreach (var node in this.selection)
            {
                node.SetSelectedSilently(false);
            }

            this.selection.Clear();
        }

        private void RaiseSelectionChanged()
        {
            this.SelectionChanged?.Invoke(this, EventArgs.Empty);
            this.Invalidate();
        }

        /// <summary>
        /// Reads the children under the changed path again, keeping the expanded state and the
        /// selection of nodes whose model object is still there.
        /// </summary>
        private void OnModelStructureChanged(object sender, TreePathEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => this.OnModelStructureChanged(sender, e)));
                return;
            }

            var parent = this.FindNode(e.Path) ?? this.Root;
            var expanded = new HashSet<object>(Descendants(parent).Where(n => n.IsExpanded && n.Tag != null).Select(n => n.Tag));
            var selected = new HashSet<object>(this.selection.Where(n => n.Tag != null).Select(n => n.Tag));
            this.selection.RemoveAll(n => n == parent || Descendants(parent).Contains(n));
            parent.ClearChildren();
            parent.ChildrenLoaded = false;
            this.LoadChildren(parent);
            this.RestoreState(parent, expanded, selected);
            this.OnLayoutChanged();
        }

        private void RestoreState(TreeNodeAdv parent, HashSet<object> expanded, HashSet<object> selected)
        {
            foreach (var child in parent.Children)
            {
                if (selected.Contains(child.Tag))
                {
                    child.SetSelectedSilently(true);
                    this.selection.Add(child);
                }

                if (expanded.Contains(child.Tag))
                {
                    this.LoadChildren(child);
                    child.SetExpandedSilently(true);
                    this.RestoreState(child, expanded, selected);
                }
            }
        }

        private void OnModelNodesChanged(object sender, TreeModelEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => this.Invalidate()));
                return;
            }

            this.Invalidate();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.OnLayoutChanged();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var width = this.ClientSize.Width - (this.scrollBar.Visible ? this.scrollBar.Width : 0);
            var y = this.ColumnHeaderHeight;
            for (var i = this.scrollBar.Value; i < this.rows.Count && y < this.ClientSize.Height; i++, y += this.RowHeight)
            {
                var node = this.rows[i];
                var rowRect = new Rectangle(0, y, width, this.RowHeight);
                var context = new DrawContext { Graphics = e.Graphics, Font = this.Font, Enabled = this.Enabled, DrawSelection = node.IsSelected };
                // FullRowSelect is not consulted: a selected row is always filled across its full
                // width. Aga.Controls, with FullRowSelect off, highlights only the node's text.
                if (node.IsSelected)
                {
                    using (var brush = new SolidBrush(this.Focused ? this.FullRowSelectActiveColor : this.FullRowSelectInactiveColor))
                    {
                        e.Graphics.FillRectangle(brush, rowRect);
                    }
                }

                this.RowDraw?.Invoke(this, new TreeViewRowDrawEventArgs(e.Graphics, e.ClipRectangle, node, context, i, rowRect));
                var x = (node.Level - 1) * Indent;
                if (this.ShowPlusMinus)
                {
                    if (!node.IsLeaf)
                    {
                        var box = new Rectangle(x + 4, y + (this.RowHeight - 8) / 2, 8, 8);
                        using (var pen = new Pen(this.LineColor))
                        {
                            e.Graphics.DrawRectangle(pen, box);
                            e.Graphics.DrawLine(pen, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
                            if (!node.IsExpanded)
                            {
                                e.Graphics.DrawLine(pen, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
                            }
                        }
                    }

                    x += Indent;
                }

                foreach (var cell in this.GetCells(node, x, y, width, context))
                {
                    var cellContext = context;
                    cellContext.Bounds = cell.Item2;
                    cell.Item1.Draw(node, cellContext);
                }
            }

            if (this.DropPosition.Node != null)
            {
                this.DrawDropMark(e.Graphics, width);
            }

            if (this.BorderStyle == BorderStyle.FixedSingle)
            {
                ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            }
            else if (this.BorderStyle == BorderStyle.Fixed3D)
            {
                ControlPaint.DrawBorder3D(e.Graphics, this.ClientRectangle, Border3DStyle.Sunken);
            }
        }

        private void DrawDropMark(Graphics graphics, int width)
        {
            var row = this.rows.IndexOf(this.DropPosition.Node) - this.scrollBar.Value;
            if (row < 0)
            {
                return;
            }

            var top = this.ColumnHeaderHeight + row * this.RowHeight;
            using (var pen = new Pen(this.DragDropMarkColor, this.DragDropMarkWidth))
            {
                switch (this.DropPosition.Position)
                {
                    case NodePosition.Before:
                        graphics.DrawLine(pen, 0, top, width, top);
                        break;
                    case NodePosition.After:
                        graphics.DrawLine(pen, 0, top + this.RowHeight, width, top + this.RowHeight);
                        break;
                    default:
                        graphics.DrawRectangle(pen, 0, top, width - 1, this.RowHeight - 1);
                        break;
                }
            }
        }

        private IEnumerable<Tuple<NodeControl, Rectangle>> GetCells(TreeNodeAdv node, int x, int y, int width, DrawContext context)
        {
            foreach (var control in this.NodeControls)
            {
                if (!control.IsVisible(node))
                {
                    continue;
                }

                var size = control.MeasureSize(node, context);
                var cellWidth = control.FillWidth ? Math.Max(0, width - x) : size.Width;
                yield return Tuple.Create(control, new Rectangle(x, y, cellWidth, this.RowHeight));
                x += cellWidth;
            }
        }

        /// <summary>
        /// The cell of the given node control in the node's row, in client coordinates; empty when
        /// the node is not shown or the control has no cell there.
        /// </summary>
        internal Rectangle GetNodeControlBounds(TreeNodeAdv node, NodeControl control)
        {
            if (node == null || !this.rows.Contains(node))
            {
                return Rectangle.Empty;
            }

            var width = this.ClientSize.Width - (this.scrollBar.Visible ? this.scrollBar.Width : 0);
            var x = (node.Level - 1) * Indent + (this.ShowPlusMinus ? Indent : 0);
            var y = this.ColumnHeaderHeight + (node.Row - this.scrollBar.Value) * this.RowHeight;
            var context = new DrawContext { Font = this.Font, Enabled = this.Enabled };
            foreach (var cell in this.GetCells(node, x, y, width, context))
            {
                if (cell.Item1 == control)
                {
                    return cell.Item2;
                }
            }

            return Rectangle.Empty;
        }

        /// <summary>
        /// The node's row from its indent to the row end, relative to the client area; empty when
        /// the node is not shown.
        /// </summary>
        internal Rectangle GetNodeRelativeBounds(TreeNodeAdv node)
        {
            if (node == null || !this.rows.Contains(node))
            {
                return Rectangle.Empty;
            }

            var width = this.ClientSize.Width - (this.scrollBar.Visible ? this.scrollBar.Width : 0);
            var x = (node.Level - 1) * Indent + (this.ShowPlusMinus ? Indent : 0);
            var y = this.ColumnHeaderHeight + (node.Row - this.scrollBar.Value) * this.RowHeight;
            return new Rectangle(x, y, Math.Max(0, width - x), this.RowHeight);
        }

        private TreeNodeAdvMouseEventArgs CreateMouseArgs(MouseEventArgs e, out bool onPlusMinus)
        {
            onPlusMinus = false;
            var args = new TreeNodeAdvMouseEventArgs(e) { ModifierKeys = Control.ModifierKeys, ViewLocation = e.Location };
            var node = this.GetNodeAt(e.Location);
            args.Node = node;
            if (node == null)
            {
                return args;
            }

            var width = this.ClientSize.Width - (this.scrollBar.Visible ? this.scrollBar.Width : 0);
            var x = (node.Level - 1) * Indent;
            if (this.ShowPlusMinus)
            {
                onPlusMinus = !node.IsLeaf && e.X >= x && e.X < x + Indent;
                x += Indent;
            }

            var y = this.ColumnHeaderHeight + (node.Row - this.scrollBar.Value) * this.RowHeight;
            var context = new DrawContext { Font = this.Font, Enabled = this.Enabled };
            foreach (var cell in this.GetCells(node, x, y, width, context))
            {
                if (cell.Item2.Contains(e.Location))
                {
                    args.Control = cell.Item1;
                    args.ControlBounds = cell.Item2;
                }
            }

            return args;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.Focus();
            this.dragStart = e.Location;
            var args = this.CreateMouseArgs(e, out var onPlusMinus);
            if (args.Node == null)
            {
                return;
            }

            if (onPlusMinus)
            {
                args.Node.IsExpanded = !args.Node.IsExpanded;
                return;
            }

            args.Control?.MouseDown(args);
            if (args.Handled)
            {
                return;
            }

            // There is no Shift-click range selection here, and MultiSameParent acts like Multi,
            // so nodes under different parents can be selected together, unlike Aga.Controls.
            if (this.SelectionMode != TreeSelectionMode.Single && (Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                args.Node.IsSelected = !args.Node.IsSelected;
            }
            else if (!(e.Button == MouseButtons.Right && args.Node.IsSelected))
            {
                this.SelectedNode = args.Node;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var args = this.CreateMouseArgs(e, out _);
            if (args.Node == null)
            {
                return;
            }

            args.Control?.MouseUp(args);
            if (!args.Handled)
            {
                this.NodeMouseClick?.Invoke(this, args);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var args = this.CreateMouseArgs(e, out var onPlusMinus);
            if (args.Node == null || onPlusMinus)
            {
                return;
            }

            args.Control?.MouseDoubleClick(args);
            if (args.Handled)
            {
                return;
            }

            this.NodeMouseDoubleClick?.Invoke(this, args);
            if (!args.Handled && !args.Node.IsLeaf)
            {
                args.Node.IsExpanded = !args.Node.IsExpanded;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var node = this.GetNodeAt(e.Location);
            if (node != this.hoverNode)
            {
                this.hoverNode = node;
                this.MouseHoverNodeChanged?.Invoke(this, new TreeViewAdvEventArgs(node));
                if (this.ShowNodeToolTips)
                {
                    var args = this.CreateMouseArgs(e, out _);
                    var provider = this.DefaultToolTipProvider;
                    var text = node == null ? null : args.Control != null ? args.Control.GetToolTip(node) : provider?.GetToolTip(node, null);
                    this.toolTip.SetToolTip(this, string.IsNullOrEmpty(text) && node != null ? provider?.GetToolTip(node, args.Control) : text);
                }
            }

            if (e.Button == MouseButtons.Left && this.selection.Count > 0
                && (Math.Abs(e.X - this.dragStart.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - this.dragStart.Y) > SystemInformation.DragSize.Height))
            {
                this.ItemDrag?.Invoke(this, new ItemDragEventArgs(e.Button, this.selection.ToArray()));
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!this.scrollBar.Visible)
            {
                return;
            }

            var value = this.scrollBar.Value - Math.Sign(e.Delta) * 3;
            this.scrollBar.Value = Math.Max(0, Math.Min(this.scrollBar.Maximum - this.scrollBar.LargeChange + 1, value));
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            var point = this.PointToClient(new Point(drgevent.X, drgevent.Y));
            var node = this.GetNodeAt(point);
            var position = NodePosition.Inside;
            if (node != null)
            {
                var offset = (point.Y - this.ColumnHeaderHeight) % this.RowHeight;
                position = offset < this.RowHeight / 4 ? NodePosition.Before : offset > this.RowHeight * 3 / 4 ? NodePosition.After : NodePosition.Inside;
            }

            this.DropPosition = new DropPosition { Node = node, Position = position };
            this.Invalidate();
            base.OnDragOver(drgevent);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            this.DropPosition = default(DropPosition);
            this.Invalidate();
            base.OnDragLeave(e);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            this.DropPosition = default(DropPosition);
            this.Invalidate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            var node = this.SelectedNode;
            var row = node == null ? -1 : this.rows.IndexOf(node);
            // Only the arrow keys are handled here. Aga.Controls also moves with Home, End, PageUp
            // and PageDown and extends the selection with Shift. On Left and Right it moves to the
            // parent or first child when the node is already collapsed or expanded.
            switch (e.KeyCode)
            {
                case Keys.Down when row < this.rows.Count - 1:
                    this.SelectedNode = this.rows[row + 1];
                    break;
                case Keys.Up when row > 0:
                    this.SelectedNode = this.rows[row - 1];
                    break;
                case Keys.Right when node != null:
                    node.Expand();
                    break;
                case Keys.Left when node != null:
                    node.Collapse();
                    break;
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);
        }
    }
}
