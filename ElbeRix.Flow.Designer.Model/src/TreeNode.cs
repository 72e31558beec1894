using Aga.Controls.Tree;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Model
{
    /// <summary>
    /// A lazily expanded node whose caption, children and check state come from functions applied
    /// to an arbitrary Model object.
    /// </summary>
    public class TreeNode : Node
    {
        protected System.Func<TreeNode, string> textFunc;
        protected System.Func<TreeNode, IEnumerable> expandFunc;
        protected System.Func<TreeNode, CheckState> checkFunc;
        /// <summary>
        /// Set on the first GetChildren call so the expand function runs at most once per node.
        /// </summary>
        protected bool fetched;

        public object Model { get; set; }

        public bool IsMember { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeNode" /> class.
        /// </summary>
        /// <param name="model">The model. This is any object which represents the node data.</param>
        /// <param name="textFunc">A function that takes a <see cref="TreeNode" /> and returns the node's caption.</param>
        /// <param name="expandFunc">A function that takes a <see cref="TreeNode" /> and returns a collection of the same node's children.</param>
        public TreeNode(object model, System.Func<TreeNode, string> textFunc, System.Func<TreeNode, IEnumerable> expandFunc)
            : this(model, textFunc, expandFunc, null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeNode" /> class.
        /// </summary>
        /// <param name="model">The model. This is any object which represents the node data.</param>
        /// <param name="textFunc">A function that takes a <see cref="TreeNode" /> and returns the node's caption.</param>
        /// <param name="expandFunc">A function that takes a <see cref="TreeNode" /> and returns a collection of the same node's children.</param>
        public TreeNode(object model, System.Func<TreeNode, string> textFunc, System.Func<TreeNode, IEnumerable> expandFunc,
            System.Func<TreeNode, CheckState> checkFunc) : base("")
        {
            this.Model = model;
            this.textFunc = textFunc;
            this.expandFunc = expandFunc;
            this.checkFunc = checkFunc;
            // Text and CheckState are computed once here, so later changes to Model are not
            // reflected until a new node is built.
            this.Text = textFunc(this);
            this.CheckState = checkFunc != null ? checkFunc(this) : CheckState.Unchecked;
        }

        /// <summary>
        /// Returns an ienumerable whose items are the siblings of the node (excluding the node itself).
        /// </summary>
        public IEnumerable<TreeNode> Siblings
        {
            get
            {
                IEnumerable<TreeNode> nodes = this.Parent?.Nodes.Where(n => n != this).Cast<TreeNode>();
                nodes = nodes ?? Enumerable.Empty<TreeNode>();
                return nodes;
            }
        }

        /// <summary>
        /// Returns the node's children.
        /// </summary>
        public IEnumerable GetChildren()
        {
            if (fetched)
            {
                foreach (var x in this.Nodes)
                {
                    yield return x;
                }
            }
            else
            {
                // The flag is set before expandFunc runs, so an exception or a null result still
                // counts as fetched and the next call returns Nodes.
                fetched = true;
                var expand = expandFunc(this);
                // A null result from the expand function is treated as having no children.
                if (expand == null) yield break;
                foreach (var e in expand)
                {
                    // Setting Parent adds the new node to this node's Nodes, which is what the
                    // fetched branch enumerates on later calls.
                    var node = new TreeNode(e, textFunc, expandFunc, this.checkFunc) { Parent = this };
                    yield return node;
                }
            }
        }
    }
}
