/*
 * Edits a tree of workflow variables: records and tables hold nested members, and simple values
 * are leaves. Bind clears the model, and AddSiblings builds TagNodes recursively. Each node is
 * wired to keep its variable's name valid and unique among its siblings, and each level gets a
 * trailing add row with a null tag when new items are allowed. Users rename by double-click, add
 * through the add row, delete with the Delete key, and drag nodes into records or tables. Adding,
 * deleting and dropping raise Changed; renaming does not. Result validates names and rebuilds
 * variables from the current tree shape.
 */
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Icons;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.VariableTreeEditor
{
    public class VariableTreeEditorControl : UserControl
    {
        public event EventHandler Changed;

        private readonly TreeModel _treeModel;
        /// <summary>
        /// Read by AddSiblings, including later calls made from add rows, to decide whether a level
        /// gets an add row.
        /// </summary>
        private bool _showNew = true;

        private System.ComponentModel.IContainer components = null;
        private TreeViewAdv treeViewAdv;

        public VariableTreeEditorControl()
        {
            this._treeModel = new TreeModel();
            this.InitializeComponent();
            this.treeViewAdv.Font = new Font("Segoe UI", 8.25F);
            this.treeViewAdv.Model = this._treeModel;
            this.treeViewAdv.ShowPlusMinus = false;
            this.treeViewAdv.AllowDrop = true;
            this.treeViewAdv.SelectionMode = TreeSelectionMode.Multi;
            this.treeViewAdv.FullRowSelect = true;
            // The icon follows the tag's type. A tag that is none of the three, such as the null
            // tag of an add row, gets the add icon.
            this.treeViewAdv.NodeControls.Add(new FuncNodeIcon<TagNode>(n => n.Tag is RecordVariable ? ScriptEditorIcons.RecordIcon : n.Tag is TableVariable ? ScriptEditorIcons.TableIcon : n.Tag is SimpleVariable ? ScriptEditorIcons.VariableIcon : ImageManager.GetImage("Images.Icons", "add.png")));
            var textbox = new HideableNodeTextBox
            {
                DataPropertyName = "Text",
                EditEnabled = true,
                Font = this.treeViewAdv.Font
            };
            this.treeViewAdv.NodeControls.Add(textbox);
            // Each entry pairs a menu label with a template variable. The add handler in
            // AddSiblings reads only the type and name of the variable it receives and builds a
            // new one.
            var addButton = new AddVariableNodeControl(new[]
            {
                new KeyValuePair<string, object>("Record", new RecordVariable("Record", Enumerable.Empty<WorkflowVariable>())),
                new KeyValuePair<string, object>("Table  ", new TableVariable("Table", Enumerable.Empty<WorkflowVariable>())),
                new KeyValuePair<string, object>("Value  ", new SimpleVariable("Value", SimpleType.String))
            });
            this.treeViewAdv.NodeControls.Add(addButton);

            this.treeViewAdv.NodeMouseDoubleClick += (s, e) =>
            {
                // Editing starts only when the clicked column's left edge is not to the right of
                // the node's left edge; otherwise the double-click does nothing.
                if (e.ViewColumn.RelativeBounds.Left > e.Node.RelativeBounds.Left)
                    return;
                textbox.BeginEdit();
            };
            this.treeViewAdv.ItemDrag += (s, e) => DoDragDrop(e.Item, DragDropEffects.Move);
            this.treeViewAdv.DragOver += (s, e) =>
            {
                var node = this.treeViewAdv.GetNodeAt(this.treeViewAdv.PointToClient(new Point(e.X, e.Y)));
                if (node != null)
                {
                    var variable = (node.Tag as TagNode)?.Tag as WorkflowVariable;
                    // Only records and tables accept drops. Over empty space the previous effect
                    // is left as it was.
                    e.Effect = variable is RecordVariable || variable is TableVariable ? DragDropEffects.Move : DragDropEffects.None;
                }
            };
            this.treeViewAdv.DragDrop += this.TreeViewAdv_DragDrop;
            this.treeViewAdv.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Delete)
                {
                    // The selection is copied first so the loop does not run over a collection
                    // that the removals change.
                    foreach (var node in this.treeViewAdv.SelectedNodes.ToList())
                    {
                        // Add rows have a null tag, so they are never deleted.
                        if ((node.Tag as TagNode)?.Tag is WorkflowVariable)
                        {
                            // When the parent view node has no Node tag, as for top-level items,
                            // the model root is the parent.
                            Node parent = (node.Parent.Tag as Node) ?? this._treeModel.Root;
                            parent.Nodes.Remove((TagNode)node.Tag);
                        }
                    }

                    // Fires on every Delete press, even if nothing was removed.
                    this.Changed?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        public void Bind(WorkflowVariableCollection variables, bool showNew)
        {
            this._treeModel.Root.Nodes.Clear();
            this._showNew = showNew;
            this.AddSiblings(this._treeModel.Root, variables);
            // Expands each newly inserted child so added and moved containers show their members.
            // This handler is attached again on every Bind call.
            this.treeViewAdv.Model.NodesInserted += (_, e2) => e2.Indices.ForEach(i => this.treeViewAdv.FindNode(e2.Path).Children[i].IsExpanded = true);
        }

        public WorkflowVariableCollection Result()
        {
            // Throws instead of returning data when any name is invalid or is a reserved keyword.
            if (!this.ValidateOutput())
            {
                throw new InvalidOperationException("Invalid result.");
            }
            var variables = new List<WorkflowVariable>();
            // Only top-level nodes holding a variable are taken; their members are gathered
            // recursively.
            variables.AddRange(this.treeViewAdv.Root.Children.Where(n => n.Tag is TagNode tag && tag.Tag is WorkflowVariable)
                                                             .SelectMany(n => VariableTreeEditorControl.Result(n.Tag as TagNode)));
            return new WorkflowVariableCollection(variables);
        }

        /// <summary>
        /// Records and tables become new objects with their stored name and members rebuilt from
        /// child nodes, with add rows filtered out. Example: record R holding value a and table T,
        /// where T holds value b, yields a new R containing a and a new T containing b.
        /// </summary>
        private static IEnumerable<WorkflowVariable> Result(TagNode node)
        {
            if (node.Tag is RecordVariable record)
            {
                yield return new RecordVariable(record.Name, node.Nodes.Where(n => (n as TagNode)?.Tag is WorkflowVariable)
                                                                       .SelectMany(n => VariableTreeEditorControl.Result(n as TagNode)));
            }
            else if (node.Tag is TableVariable table)
            {
                yield return new TableVariable(table.Name, node.Nodes.Where(n => (n as TagNode)?.Tag is WorkflowVariable)
                                                                     .SelectMany(n => VariableTreeEditorControl.Result(n as TagNode)));
            }
            else
            {
                // Simple variables are returned as the same object, not copied.
                yield return node.Tag as SimpleVariable;
            }
        }

        private void AddSiblings(Node node, IEnumerable<WorkflowVariable> variables)
        {
            foreach (var variable in variables)
            {
                // The incoming variable object is renamed in place when a sibling already uses its
                // name.
                variable.Name = node.Nodes.UniqueName(variable.Name, n => n.Text);
                var sibling = new TagNode(variable.Name, c => !(c is AddVariableNodeControl))
                {
                    Tag = variable
                };
                sibling.TextChanged += (a, b) =>
                {
                    // This guard stops the repeat event raised when the revert below sets Text
                    // back to the stored name.
                    if (!sibling.Text.Equals(variable.Name))
                    {
                        // A rename is kept only if it is a valid name not used by another sibling;
                        // otherwise the text reverts. Reserved keywords are only checked later, in
                        // ValidateOutput.
                        if (WorkflowVariable.IsValidName(sibling.Text) && !node.Nodes.Any(n => n != sibling && n.Text.Equals(sibling.Text)))
                        {
                            variable.Name = sibling.Text;
                        }
                        else
                        {
                            sibling.Text = variable.Name;
                        }
                    }
                };
                // Recurses so member nodes become children of this node, each level getting its
                // own add row.
                if (variable is RecordVariable)
                {
                    this.AddSiblings(sibling, (variable as RecordVariable).Members.Values);
                }
                else if (variable is TableVariable)
                {
                    this.AddSiblings(sibling, (variable as TableVariable).Members.Values);
                }
                else if (!(variable is SimpleVariable))
                {
                    // An unknown variable type throws before its node is added.
                    throw new NotImplementedException("Unrecognized variable type");
                }
                node.Nodes.Add(sibling);
            }
            // An existing add row is reused, so repeated calls on one level never create a second
            // one.
            var plusNode = node.Nodes.OfType<TagNode>().FirstOrDefault(n => n.Tag == null);
            if (plusNode == null && this._showNew)
            {
                plusNode = new TagNode("", c => c is AddVariableNodeControl);
                plusNode.AddVariableEvent += (s, e) =>
                {
                    // The captured level receives the new variable. The recursive AddSiblings call
                    // then finds this add row and moves it back to the end.
                    var name = node.Nodes.UniqueName(e.Name, n => n.Text);
                    if (e is RecordVariable)
                    {
                        this.AddSiblings(node, new[] { new RecordVariable(name, Enumerable.Empty<WorkflowVariable>()) });
                    }
                    else if (e is TableVariable)
                    {
                        this.AddSiblings(node, new[] { new TableVariable(name, Enumerable.Empty<WorkflowVariable>()) });
                    }
                    else if (e is SimpleVariable)
                    {
                        this.AddSiblings(node, new[] { new SimpleVariable(name, SimpleType.String) });
                    }
                    this.Changed?.Invoke(this, EventArgs.Empty);
                };
                node.Nodes.Add(plusNode);
            }
            if (plusNode != null)
            {
                // Removing and re-adding keeps the add row after the siblings just appended.
                node.Nodes.Remove(plusNode);
                node.Nodes.Add(plusNode);
            }
        }

        public bool ValidateOutput()
        {
            // Covers nodes at every depth in the view and skips add rows by their null tag. It is
            // the only place reserved keywords are rejected.
            return this.treeViewAdv.AllNodes
                                   .Select(n => n.Tag)
                                   .OfType<TagNode>()
                                   .Where(t => t.Tag is WorkflowVariable)
                                   .All(t => WorkflowVariable.IsValidName(t.Text) && !FlowScriptExpression.IsReservedKeyword(t.Text));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.treeViewAdv = new TreeViewAdv();
            this.SuspendLayout();
            // 
            // treeViewAdv
            // 
            this.treeViewAdv.BackColor = SystemColors.Window;
            this.treeViewAdv.BorderStyle = BorderStyle.FixedSingle;
            this.treeViewAdv.ColumnHeaderHeight = 0;
            this.treeViewAdv.Cursor = Cursors.Default;
            this.treeViewAdv.DefaultToolTipProvider = null;
            this.treeViewAdv.Dock = DockStyle.Fill;
            this.treeViewAdv.DragDropMarkColor = Color.Black;
            this.treeViewAdv.FullRowSelectActiveColor = SystemColors.Highlight;
            this.treeViewAdv.FullRowSelectInactiveColor = Color.Empty;
            this.treeViewAdv.LineColor = SystemColors.ControlDark;
            this.treeViewAdv.Location = new Point(0, 0);
            this.treeViewAdv.Model = null;
            this.treeViewAdv.Name = "treeViewAdv";
            this.treeViewAdv.NodeFilter = null;
            this.treeViewAdv.SelectedNode = null;
            this.treeViewAdv.Size = new Size(307, 270);
            this.treeViewAdv.TabIndex = 1;
            this.treeViewAdv.Text = "treeViewAdv1";
            // 
            // VariableTreeEditorControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.treeViewAdv);
            this.Name = "VariableTreeEditorControl";
            this.Size = new Size(307, 270);
            this.ResumeLayout(false);
        }

        private void TreeViewAdv_DragDrop(object s, DragEventArgs e)
        {
            // Only drags of tree nodes are handled; other data is ignored.
            if (e.Data.GetDataPresent(typeof(TreeNodeAdv[])))
            {
                var target = this.treeViewAdv.GetNodeAt(this.treeViewAdv.PointToClient(new Point(e.X, e.Y)));
                var nodes = e.Data.GetData(typeof(TreeNodeAdv[])) as TreeNodeAdv[];
                if (nodes != null && ((target?.Tag as TagNode)?.Tag is RecordVariable || (target?.Tag as TagNode)?.Tag is TableVariable))
                {
                    foreach (var node in nodes)
                    {
                        // A node dropped onto itself or one of its descendants is skipped. It is moved
                        // from its old parent and inserted just before the target's add row, or last if
                        // the target has no add row.
                        if (node != target && !VariableTreeEditorControl.IsDescendantOf(target, node))
                        {
                            (node.Tag as Node)?.Parent.Nodes.Remove((TagNode)node.Tag);
                            var targetNodes = ((TagNode)target.Tag).Nodes;
                            // Worked example: with children a, b and the add row, Count is 3 and
                            // the last child is the add row, so the node is inserted at index 2.
                            targetNodes.Insert(targetNodes.Count - (targetNodes.LastOrDefault() is TagNode last && last.Tag == null ? 1 : 0), node.Tag as Node);
                            // Raised once for each node moved.
                            this.Changed?.Invoke(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up from the node's parent, so a node is not its own descendant and a null node
        /// returns false.
        /// </summary>
        private static bool IsDescendantOf(TreeNodeAdv node, TreeNodeAdv ancestor)
        {
            for (var p = node?.Parent; p != null; p = p.Parent)
            {
                if (p == ancestor)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
