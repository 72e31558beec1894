/*
 * A WinForms control that shows one role tree (a SharedRoleTree root with nested SharedRole
 * children) in a TreeViewAdv. Users can add and rename roles, move them by drag and drop, and
 * delete them. Each edit changes the view's TreeNode wrappers first, then UpdateTree copies every
 * node's child list back into the models' Roles or Children collections. Clicking a role fetches
 * its users through the presenter under a progress indicator and passes their logins to the shared
 * UsersByRoleControl. StructureChanged is raised when the tree model reports a change or a role
 * form is confirmed.
 */
using Elberix.Flow.Studio.Common;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TreeNode = ElbeRix.Flow.Designer.Model.TreeNode;

namespace ElbeRix.Flow.Designer.Controls
{
    public class RoleStructureControl : UserControl
    {
        private readonly BasicAdminPresenter presenter;
        private readonly ProgressService progressService;

        /// <summary>
        /// Shared control that lists the users of the clicked role; its edit button is enabled only
        /// while a role is selected.
        /// </summary>
        private readonly UsersByRoleControl usersByRole;

        private readonly SharedRoleTree roleTree;

        /// <summary>
        /// Role from the most recent click on a role node; clicking the root leaves it unchanged,
        /// and it is passed along on every users reload.
        /// </summary>
        private SharedRole currentRole;

        private System.ComponentModel.IContainer components = null;
        private Aga.Controls.Tree.TreeViewAdv treeViewAdv;
        private Button buttonAddRole;

        public event EventHandler StructureChanged;

        /// <summary>
        /// Height needed to show every node at once: node count times row height plus a 20 pixel
        /// margin, so 5 nodes at 16 pixel rows give 100.
        /// </summary>
        public int TreeHeight => treeViewAdv.AllNodes.Count() * treeViewAdv.RowHeight + 20;

        public RoleStructureControl(SharedRoleTree tree, UsersByRoleControl usersByRole, BasicAdminPresenter presenter)
        {
            InitializeComponent();

            // Must follow InitializeComponent, because treeViewAdv is created there.
            InitTreeView();

            progressService = new ProgressService(this, 3);

            this.usersByRole = usersByRole;
            this.presenter = presenter;
            roleTree = tree;

            // A single top-level node wraps the whole tree. The same two lambdas serve both node
            // kinds: text comes from either DisplayName, with "Roles" as the fallback, and
            // children come from Roles or Children.
            treeViewAdv.Model = new TreeModel(new[] { tree }.Select(t => new TreeNode(t, n => (n.Model as SharedRoleTree)?.DisplayName ?? (n.Model as SharedRole)?.DisplayName ?? "Roles", n => (n.Model as SharedRoleTree)?.Roles ?? (n.Model as SharedRole)?.Children)).ToList());
            Height = TreeHeight + 20;

            treeViewAdv.ExpandAll();

            // Re-raises model structure changes as this control's own event, with this control as
            // the sender.
            treeViewAdv.Model.StructureChanged += (_, _) => StructureChanged?.Invoke(this, EventArgs.Empty);

            buttonAddRole.Click += (_, _) =>
            {
                // With nothing selected, the new role goes under the first top-level node, which
                // is the role tree itself.
                var node = (treeViewAdv.SelectedNode?.Tag ?? treeViewAdv.Root.Children[0].Tag) as TreeNode;
                ShowEditRoleForm(node, false);
                (treeViewAdv.Model as TreeModel)?.OnStructureChanged();
                // Recomputed because adding a role can raise the node count; UpdateTree then
                // writes the new node into its parent's model list.
                Height = TreeHeight + 20;
                treeViewAdv.ExpandAll();
                UpdateTree();
            };
        }

        /// <summary>
        /// Replaces the default node controls with a state icon and read-only text bound to the
        /// node's Text property, and hides plus/minus signs and lines. AllowDrop lets the drag
        /// handlers below receive drops.
        /// </summary>
        private void InitTreeView()
        {
            treeViewAdv.BorderStyle = BorderStyle.None;
            treeViewAdv.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            treeViewAdv.AllowDrop = true;
            treeViewAdv.ShowPlusMinus = false;
            treeViewAdv.ShowLines = false;
            treeViewAdv.NodeControls.Clear();
            treeViewAdv.NodeControls.Add(new ExpandedNodeStateIcon());
            treeViewAdv.NodeControls.Add(new Aga.Controls.Tree.NodeControls.NodeTextBox { DataPropertyName = "Text", UseCompatibleTextRendering = true, EditEnabled = false });

            treeViewAdv.NodeMouseDoubleClick += (s, e) =>
            {
                var node = e.Node.Tag as TreeNode;
                // Only roles open the edit form; the root is never edited, and the event is marked
                // handled either way.
                if (node?.Model is SharedRole)
                {
                    ShowEditRoleForm(node, true);
                    treeViewAdv.ExpandAll();
                    UpdateTree();
                }
                e.Handled = true;
            };
            treeViewAdv.NodeMouseClick += async (s, e) =>
            {
                usersByRole.EditButtonEnabled = false;
                // Stays empty when the root is clicked, so the users query then runs with an empty
                // path.
                string path = "";
                var node = e.Node.Tag as TreeNode;
                if (node?.Model is SharedRole)
                {
                    currentRole = (node.Model as SharedRole);
                    path = (node.Model as SharedRole).Path;
                    usersByRole.EditButtonEnabled = true;
                }
                await ShowUsersWithRole(path);
                e.Handled = true;
            };
            treeViewAdv.ItemDrag += (s, e) =>
            {
                // Only role nodes start a drag, so the root cannot be moved; only the first
                // dragged node is used.
                var node = (e.Item as Aga.Controls.Tree.TreeNodeAdv[])[0].Tag as TreeNode;
                if (node.Model is SharedRole)
                {
                    DoDragDrop((e.Item as Aga.Controls.Tree.TreeNodeAdv[])[0], DragDropEffects.Move);
                }
            };
            treeViewAdv.DragEnter += (s, e) => e.Effect = DragDropEffects.Move;
            treeViewAdv.DragDrop += (s, e) =>
            {
                if (e.Data.GetDataPresent(typeof(Aga.Controls.Tree.TreeNodeAdv)))
                {
                    // Drop coordinates are in screen space and are converted to client space;
                    // dropping on empty space gives a null target, so nothing moves.
                    Aga.Controls.Tree.TreeNodeAdv targetNode = treeViewAdv.GetNodeAt(treeViewAdv.PointToClient(new System.Drawing.Point(e.X, e.Y)));

                    if (e.Data.GetData(typeof(Aga.Controls.Tree.TreeNodeAdv)) is Aga.Controls.Tree.TreeNodeAdv node)
                    {
                        var targetNodeTag = targetNode?.Tag as TreeNode;
                        var sourceNodeTag = node.Tag as TreeNode;
                        if (targetNodeTag != null && sourceNodeTag != null && !sourceNodeTag.Equals(targetNodeTag))
                        {
                            if (sourceNodeTag.Model is SharedRole sourceRole)
                            {
                                var targetRole = targetNodeTag.Model as SharedRole;
                                // When the target is a descendant of the source, that descendant is
                                // first lifted to the source's level, so the source can then go
                                // under it without being placed inside its own subtree.
                                var ancestor = targetNodeTag.Parent;
                                // Walks up from the target's parent and stops at the source or at
                                // the top. For example, dropping A onto its own child B stops at
                                // A, so B is moved to A's parent and A then goes under B.
                                while (ancestor != null && !sourceNodeTag.Equals(ancestor))
                                {
                                    ancestor = ancestor.Parent;
                                }
                                // A null targetRole means the target is the tree root, which is
                                // lifted only when it lies under the source.
                                if (!(targetRole is null) && ancestor != null)
                                {
                                    targetNodeTag.Parent.Nodes.Remove(targetNodeTag);
                                    sourceNodeTag.Parent.Nodes.Add(targetNodeTag);
                                }
                                sourceNodeTag.Parent.Nodes.Remove(sourceNodeTag);
                                // The source becomes the last child of the target, whether the
                                // target is a role or the root.
                                targetNodeTag.Nodes.Add(sourceNodeTag);

                                (treeViewAdv.Model as TreeModel).OnStructureChanged();
                                treeViewAdv.ExpandAll();
                            }
                        }
                    }
                    // Runs even when nothing moved, which rewrites the model lists from the view.
                    UpdateTree();
                }
            };
            treeViewAdv.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Delete && treeViewAdv.SelectedNode != null)
                {
                    var node = treeViewAdv.SelectedNode.Tag as TreeNode;

                    // Removing a role node also drops its whole subtree, since its children live
                    // under it; the root is never deleted.
                    if (node.Model is SharedRole)
                    {
                        (node.Parent).Nodes.Remove(node);
                        (treeViewAdv.Model as TreeModel).OnStructureChanged();
                        treeViewAdv.ExpandAll();
                        UpdateTree();
                    }
                }
            };
        }

        private async Task ShowUsersWithRole(string role)
        {
            var userNames = new List<string>();
            var users = await GetUsersWithRole(role);
            // A null or empty result still reloads the users control, with an empty list.
            if (users != null && users.Any())
            {
                userNames = users.Select(u => u.Login).ToList();
            }

            usersByRole.Reload(userNames, currentRole);
        }
        private async Task<IEnumerable<SharedUserProfile>> GetUsersWithRole(string role)
        {
            // Task.Run unwraps the presenter's async call into its own task, and the progress
            // service wraps that task while it is awaited.
            return await progressService.ExecuteWithProgress(Task.Run(() => presenter.GetUsersByRoleAsync(role)));
        }

        /// <summary>
        /// In add mode this creates a new role and appends it under the given node; in edit mode it
        /// changes the node's role in place. Paths are slash separated, so "a/b/c" yields
        /// ParentPath "a/b" and RoleId "c".
        /// </summary>
        private void ShowEditRoleForm(TreeNode node, bool isEditMode)
        {
            var role = isEditMode ? (SharedRole)node.Model : new SharedRole() { Path = "", DisplayName = "" };

            using var form = new AddOrEditRoleNodeForm();

            if (isEditMode)
            {
                form.Caption = "Edit Role";
                if (role.Path.Contains('/'))
                {
                    form.ParentPath = role.Path.Substring(0, role.Path.LastIndexOf('/'));
                }
                else
                {
                    form.ParentPath = role.Path;
                }
            }
            else
            {
                form.Caption = "Add Role";
                // A new role's parent path is the selected role's Path, or the tree's Name when
                // adding under the root; a null becomes "".
                form.ParentPath = node.Model is SharedRole parentRole ? parentRole.Path ?? "" : roleTree.Name ?? "";
            }

            form.Caption = isEditMode ? "Edit Role" : "Add Role";
            form.RoleId = role.Path.Split('/').Last();
            form.DisplayName = role.DisplayName;

            if (form.ShowDialog(this) == DialogResult.OK)
            {
                // The role changes only on OK; on cancel a new role is discarded and an edited one
                // keeps its values.
                role.Path = form.FullPath;
                role.DisplayName = form.DisplayName;

                if (!isEditMode)
                {
                    // These lambdas handle only SharedRole, since a role node never wraps the
                    // tree.
                    var newRoleNode = new TreeNode(role, n => (n.Model as SharedRole)?.DisplayName, n => (n.Model as SharedRole)?.Children);
                    node?.Nodes.Add(newRoleNode);
                }
                else
                {
                    // Only the text needs updating here, because role is the node's own model and
                    // was already changed above.
                    node.Text = role.DisplayName;
                }

                treeViewAdv.Invalidate();
                // The OnStructureChanged call below also reaches StructureChanged through the
                // handler wired in the constructor.
                StructureChanged?.Invoke(this, EventArgs.Empty);

                (this.treeViewAdv.Model as TreeModel)?.OnStructureChanged();
            }
        }

        /// <summary>
        /// Rebuilds the model collections top-down from the view, so each Roles or Children list is
        /// replaced by a new list in view order. Only top-level nodes whose model is a
        /// SharedRoleTree start the walk.
        /// </summary>
        private void UpdateTree()
        {
            void setRoles(TreeNode node)
            {
                //Insert Data into collection
                if (node.Model is SharedRoleTree)
                {
                    (node.Model as SharedRoleTree).Roles = node.Nodes.Cast<TreeNode>().Select(n => n.Model as SharedRole).ToList();
                }
                else
                {
                    (node.Model as SharedRole).Children = node.Nodes.Cast<TreeNode>().Select(n => n.Model as SharedRole).ToList();
                }

                // Recursion covers every descendant, so the whole subtree is rebuilt.
                foreach (var childnode in node.Nodes)
                {
                    setRoles((childnode as TreeNode));
                }
            }

            foreach (var node in treeViewAdv.Root.Children)
            {
                var node_ = node.Tag as TreeNode;
                if (node_.Model is SharedRoleTree)
                {
                    setRoles(node_);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer-held components only on an explicit dispose, then lets the base
            // class release the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout: the tree is anchored on all four sides and fills the left area, and the "+" add
        /// button is anchored top-right. Layout is suspended while the controls are configured and
        /// added.
        /// </summary>
        private void InitializeComponent()
        {
            this.treeViewAdv = new Aga.Controls.Tree.TreeViewAdv();
            this.buttonAddRole = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // treeViewAdv
            // 
            this.treeViewAdv.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewAdv.BackColor = System.Drawing.SystemColors.Window;
            this.treeViewAdv.ColumnHeaderHeight = 0;
            this.treeViewAdv.DefaultToolTipProvider = null;
            this.treeViewAdv.DragDropMarkColor = System.Drawing.Color.Black;
            this.treeViewAdv.FullRowSelectActiveColor = System.Drawing.SystemColors.Highlight;
            this.treeViewAdv.FullRowSelectInactiveColor = System.Drawing.Color.Empty;
            this.treeViewAdv.LineColor = System.Drawing.SystemColors.ControlDark;
            this.treeViewAdv.Location = new System.Drawing.Point(0, 0);
            this.treeViewAdv.Model = null;
            this.treeViewAdv.Name = "treeViewAdv";
            this.treeViewAdv.NodeFilter = null;
            this.treeViewAdv.SelectedNode = null;
            this.treeViewAdv.Size = new System.Drawing.Size(118, 150);
            this.treeViewAdv.TabIndex = 0;
            this.treeViewAdv.Text = "treeViewAdv1";
            // 
            // buttonAddRole
            // 
            this.buttonAddRole.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAddRole.Location = new System.Drawing.Point(124, 3);
            this.buttonAddRole.Name = "buttonAddRole";
            this.buttonAddRole.Size = new System.Drawing.Size(23, 23);
            this.buttonAddRole.TabIndex = 1;
            this.buttonAddRole.Text = "+";
            this.buttonAddRole.UseVisualStyleBackColor = true;
            // 
            // RoleStructureControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonAddRole);
            this.Controls.Add(this.treeViewAdv);
            this.Name = "RoleStructureControl";
            this.ResumeLayout(false);
        }
    }
}
