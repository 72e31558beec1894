// Stand-in for Aga.Controls.Tree.Node (Aga.Controls is not served for net48).
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// A plain tree node: text, check state, image and tag, with a parent and a list of children
    /// that stay in step (adding a node to Nodes sets its Parent and the other way round).
    /// </summary>
    public class Node
    {
        private Node parent;

        public Node() : this(string.Empty)
        {
        }

        public Node(string text)
        {
            this.Text = text;
            this.Nodes = new NodeCollection(this);
        }

        public Collection<Node> Nodes { get; }

        public Node Parent
        {
            get { return this.parent; }
            set
            {
                if (value == this.parent)
                {
                    return;
                }

                this.parent?.Nodes.Remove(this);
                value?.Nodes.Add(this);
            }
        }

        public int Index => this.parent?.Nodes.IndexOf(this) ?? -1;

        public Node PreviousNode => this.Index > 0 ? this.parent.Nodes[this.Index - 1] : null;

        public Node NextNode => this.parent != null && this.Index >= 0 && this.Index < this.parent.Nodes.Count - 1 ? this.parent.Nodes[this.Index + 1] : null;

        /// <summary>
        /// In this stub, setting Text, CheckState, Image or Tag raises no model notification,
        /// unlike Aga.Controls, whose Node reports such changes to its model as NodesChanged.
        /// </summary>
        public virtual string Text { get; set; }

        public virtual CheckState CheckState { get; set; }

        public bool IsChecked
        {
            get { return this.CheckState != CheckState.Unchecked; }
            set { this.CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        public Image Image { get; set; }

        public object Tag { get; set; }

        public virtual bool IsLeaf => false;

        /// <summary>
        /// The model this node is the root of (null for the other nodes).
        /// </summary>
        internal TreeModel Model { get; set; }

        private void NotifyStructureChanged()
        {
            var top = this;
            while (top.parent != null)
                top = top.parent;
            top.Model?.OnStructureChanged();
        }

        public override string ToString()
        {
            return this.Text;
        }

        private sealed class NodeCollection : Collection<Node>
        {
            private readonly Node owner;

            public NodeCollection(Node owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, Node item)
            {
                if (item.parent != null && item.parent != this.owner)
                {
                    item.parent.Nodes.Remove(item);
                }

                item.parent = this.owner;
                base.InsertItem(index, item);
                // Each insert, removal, replacement or clear reports one StructureChanged for the
                // whole tree through the root's model, where Aga.Controls raises node-level insert
                // and remove events instead.
                this.owner.NotifyStructureChanged();
            }

            protected override void RemoveItem(int index)
            {
                this[index].parent = null;
                base.RemoveItem(index);
                this.owner.NotifyStructureChanged();
            }

            protected override void SetItem(int index, Node item)
            {
                this[index].parent = null;
                item.parent = this.owner;
                base.SetItem(index, item);
                this.owner.NotifyStructureChanged();
            }

            protected override void ClearItems()
            {
                foreach (var node in this)
                {
                    node.parent = null;
                }

                base.ClearItems();
                this.owner.NotifyStructureChanged();
            }
        }
    }
}
