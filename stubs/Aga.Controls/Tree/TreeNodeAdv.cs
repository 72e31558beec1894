// Stand-in for Aga.Controls.Tree.TreeNodeAdv (Aga.Controls is not served for net48).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// The view's own node for one model object (Tag): its place in the shown tree, and whether it
    /// is expanded and selected. Children are read from the model when the node is first expanded.
    /// </summary>
    public class TreeNodeAdv
    {
        private readonly List<TreeNodeAdv> children = new List<TreeNodeAdv>();
        private bool isExpanded;
        private bool isSelected;

        public TreeNodeAdv(object tag) : this(null, tag)
        {
        }

        internal TreeNodeAdv(TreeViewAdv tree, object tag)
        {
            this.Tree = tree;
            this.Tag = tag;
            this.Children = new ReadOnlyCollection<TreeNodeAdv>(this.children);
        }

        public TreeViewAdv Tree { get; internal set; }

        public object Tag { get; }

        public TreeNodeAdv Parent { get; private set; }

        public ReadOnlyCollection<TreeNodeAdv> Children { get; }

        public IEnumerable<TreeNodeAdv> Nodes => this.children;

        internal List<TreeNodeAdv> ChildList => this.children;

        internal bool ChildrenLoaded { get; set; }

        public int Index => this.Parent?.children.IndexOf(this) ?? -1;

        public int Level => this.Parent == null ? 0 : this.Parent.Level + 1;

        public bool IsLeaf { get; internal set; }

        public bool CanExpand => !this.IsLeaf;

        public bool IsHidden { get; set; }

        public int Row { get; internal set; }

        /// <summary>The node's row from its indent on, relative to the view's client area.</summary>
        public System.Drawing.Rectangle RelativeBounds => this.Tree?.GetNodeRelativeBounds(this) ?? System.Drawing.Rectangle.Empty;

        public TreeNodeAdv NextNode => this.Parent != null && this.Index < this.Parent.children.Count - 1 ? this.Parent.children[this.Index + 1] : null;

        public TreeNodeAdv PreviousNode => this.Parent != null && this.Index > 0 ? this.Parent.children[this.Index - 1] : null;

        public bool IsExpanded
        {
            get { return this.isExpanded; }
            set
            {
                if (value)
                {
                    this.Expand();
                }
                else
                {
                    this.Collapse();
                }
            }
        }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (this.isSelected == value)
                {
                    return;
                }

                this.isSelected = value;
                this.Tree?.OnNodeSelectionChanged(this);
            }
        }

        internal void SetExpandedSilently(bool value)
        {
            this.isExpanded = value;
        }

        internal void SetSelectedSilently(bool value)
        {
            this.isSelected = value;
        }

        public void Expand()
        {
            if (this.IsLeaf)
            {
                return;
            }

            this.Tree?.OnExpanding(this);
            this.Tree?.LoadChildren(this);
            this.isExpanded = true;
            this.Tree?.OnLayoutChanged();
            this.Tree?.OnExpanded(this);
        }

        /// <summary>
        /// Unlike Expand, collapsing here raises no event, while Aga.Controls raises Collapsing and
        /// Collapsed on the tree view.
        /// </summary>
        public void Collapse()
        {
            this.isExpanded = false;
            this.Tree?.OnLayoutChanged();
        }

        public void ExpandAll()
        {
            this.Expand();
            foreach (var child in this.children.ToList())
            {
                child.ExpandAll();
            }
        }

        public void CollapseAll()
        {
            foreach (var child in this.children)
            {
                child.CollapseAll();
            }

            this.Collapse();
        }

        internal void AddChild(TreeNodeAdv child)
        {
            child.Parent = this;
            child.Tree = this.Tree;
            this.children.Add(child);
        }

        internal void InsertChild(int index, TreeNodeAdv child)
        {
            child.Parent = this;
            child.Tree = this.Tree;
            this.children.Insert(index, child);
        }

        internal void RemoveChild(TreeNodeAdv child)
        {
            child.Parent = null;
            this.children.Remove(child);
        }

        internal void ClearChildren()
        {
            foreach (var child in this.children)
            {
                child.Parent = null;
            }

            this.children.Clear();
        }

        public override string ToString()
        {
            return this.Tag?.ToString() ?? string.Empty;
        }
    }
}
