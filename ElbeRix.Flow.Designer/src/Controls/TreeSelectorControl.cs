/*
 * Shows a TreeViewAdv model with a custom check box, text and an access icon, and keeps check
 * states consistent between relatives. Init binds the model and the caller's functions, then runs
 * propagation for every node whose starting state is not Unchecked. When the user toggles a box,
 * that node's inheritFunc sets the direction: true recomputes all its descendants, false
 * recomputes its ancestors. SelectionChanged is raised after each toggle, and GetChecked returns
 * every node whose state is not Unchecked. The edit-enabled callback calls inheritFunc, which is
 * only set by Init.
 */
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using AutocompleteMenuNS;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using TreeNode = ElbeRix.Flow.Designer.Model.TreeNode;
using TreeModel = ElbeRix.Flow.Designer.Model.TreeModel;

namespace ElbeRix.Flow.Designer.Controls;

public class TreeSelectorControl : UserControl
{
	private Func<TreeNode, CheckState> checkedFunc;

	private Func<TreeNode, bool> inheritFunc;

	private readonly RoleAccessIconControl roleAccessIconControl;

	private readonly BlueNodeCheckBox chkbx;

	private IContainer components = null;

	private TreeViewAdv treeViewAdv;

	/// <summary>
	/// Multiplies the number of nodes from AllNodes by RowHeight and adds 20 pixels; 5 nodes with
	/// 16-pixel rows give 100.
	/// </summary>
	public int TreeHeight => treeViewAdv.AllNodes.Count() * treeViewAdv.RowHeight + 20;

	public IEnumerable<TreeNodeAdv> Nodes => treeViewAdv.Root.Children;

	public event EventHandler SelectionChanged;

	public event EventHandler<NodeControlValueEventArgs> IsCheckBoxVisibleValueNeeded;

	public TreeSelectorControl()
	{
		InitializeComponent();
		treeViewAdv.Font = new Font("Segoe UI", 8.25f);
		treeViewAdv.ShowPlusMinus = false;
		treeViewAdv.ShowLines = false;
		treeViewAdv.BorderStyle = BorderStyle.None;
		BlueNodeCheckBox blueNodeCheckBox = new BlueNodeCheckBox();
		((BindableControl)blueNodeCheckBox).DataPropertyName = "CheckState";
		chkbx = blueNodeCheckBox;
		((NodeControl)chkbx).IsVisibleValueNeeded += delegate (object s, NodeControlValueEventArgs e)
		{
			this.IsCheckBoxVisibleValueNeeded?.Invoke(s, e);
		};
		treeViewAdv.NodeControls.Add(new ExpandedNodeStateIcon());
		treeViewAdv.NodeControls.Add(chkbx);
		treeViewAdv.NodeControls.Add(new NodeTextBox
		{
			DataPropertyName = "Text",
			UseCompatibleTextRendering = true,
			EditEnabled = false
		});
		roleAccessIconControl = new RoleAccessIconControl
		{
			LeftMargin = 5
		};
		treeViewAdv.NodeControls.Add(roleAccessIconControl);
		((InteractiveControl)chkbx).IsEditEnabledValueNeeded += delegate (object s, NodeControlValueEventArgs e)
		{
			TreeNode treeNode2 = ((NodeEventArgs)e).Node.Tag as TreeNode;
			// A box can be edited only while anyCheckedBelow finds no relative in the propagation
			// direction that is not Unchecked, so a parent is locked while a child is ticked, or
			// an inheriting child while a parent is.
			e.Value = !anyCheckedBelow(treeNode2, inheritFunc(treeNode2));
		};
		chkbx.CheckStateChanged += delegate (object s, TreePathEventArgs e)
		{
			TreeNode node = e.Path.LastNode as TreeNode;
			updateCheckState(node);
			this.SelectionChanged?.Invoke(this, EventArgs.Empty);
		};
	}

	public void Init(TreeModel model, Func<TreeNode, CheckState> checkedFunc, Func<TreeNode, bool> inheritFunc, Func<TreeNode, bool> showAccessIconFunc, bool isEditable)
	{
		this.checkedFunc = checkedFunc;
		this.inheritFunc = inheritFunc;
		roleAccessIconControl.ShowFunc = showAccessIconFunc;
		treeViewAdv.Model = model;
		((InteractiveControl)chkbx).EditEnabled = isEditable;
		foreach (TreeNodeAdv allNode in treeViewAdv.AllNodes)
		{
			TreeNode treeNode = allNode.Tag as TreeNode;
			// Unchecked nodes start no propagation; their relatives keep whatever state the model
			// gave them.
			if (this.checkedFunc(treeNode) != CheckState.Unchecked)
			{
				updateCheckState(treeNode);
			}
		}
	}

	public IEnumerable<TreeNode> GetChecked()
	{
		return from n in treeViewAdv.AllNodes
			where ((Node)(n.Tag as TreeNode)).CheckState != CheckState.Unchecked
			select n.Tag as TreeNode;
	}

	private void updateCheckState(TreeNode node)
	{
		bool flag = inheritFunc(node);
		if (flag)
		{
			setChildren(node, flag);
		}
		else
		{
			setAncestors(node, flag);
		}
	}

	/// <summary>
	/// With inherit false, searches all descendants depth-first for any state other than Unchecked.
	/// With inherit true, walks upward instead, returning true at the first ancestor that is not
	/// Unchecked and false once it passes the root.
	/// </summary>
	private bool anyCheckedBelow(TreeNode node, bool inherit)
	{
		if (!inherit)
		{
			return node.GetChildren().Cast<TreeNode>().Any((TreeNode c) => c.CheckState != CheckState.Unchecked || anyCheckedBelow(c, inherit));
		}
		if (((Node)node).Parent != null)
		{
			return ((object)((Node)node).Parent as TreeNode)?.CheckState != CheckState.Unchecked || anyCheckedBelow((object)((Node)node).Parent as TreeNode, inherit);
		}
		return false;
	}

	/// <summary>
	/// With inherit false, this is true only if no descendant is Unchecked; a leaf has no children,
	/// so All returns true for it. With inherit true, it takes the same upward walk as
	/// anyCheckedBelow.
	/// </summary>
	private bool allCheckedBelow(TreeNode node, bool inherit)
	{
		if (!inherit)
		{
			return node.GetChildren().Cast<TreeNode>().All((TreeNode c) => c.CheckState != CheckState.Unchecked && allCheckedBelow(c, inherit));
		}
		if (((Node)node).Parent != null)
		{
			return ((object)((Node)node).Parent as TreeNode)?.CheckState != CheckState.Unchecked || allCheckedBelow((object)((Node)node).Parent as TreeNode, inherit);
		}
		return false;
	}

	/// <summary>
	/// A parent with one Checked leaf and one Unchecked leaf gets false from allCheckedBelow and
	/// true from anyCheckedBelow, so it becomes Indeterminate.
	/// </summary>
	private CheckState getState(TreeNode node, bool inherit)
	{
		if (!allCheckedBelow(node, inherit))
		{
			if (!anyCheckedBelow(node, inherit))
			{
				return CheckState.Unchecked;
			}
			return CheckState.Indeterminate;
		}
		return CheckState.Checked;
	}

	/// <summary>
	/// Works top-down, setting each child before recursing, so an inheriting grandchild's upward
	/// walk sees its parent's new state.
	/// </summary>
	private void setChildren(TreeNode node, bool inherit)
	{
		foreach (TreeNode child in node.GetChildren())
		{
			((Node)child).CheckState = getState(child, inherit);
			setChildren(child, inherit);
		}
	}

	/// <summary>
	/// Starts at the parent and leaves the toggled node as the user set it. Going upward means each
	/// level reads children that are already updated. SharedRoleDomain nodes keep their state, but
	/// the walk still goes past them.
	/// </summary>
	private void setAncestors(TreeNode node, bool inherit)
	{
		node = ((Node)node).Parent as TreeNode;
		while (node != null)
		{
			if (!(node.Model is SharedRoleDomain))
			{
				((Node)node).CheckState = getState(node, inherit);
			}
			node = ((Node)node).Parent as TreeNode;
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		treeViewAdv = new TreeViewAdv();
		SuspendLayout();
		treeViewAdv.BackColor = SystemColors.Window;
		treeViewAdv.Cursor = Cursors.Default;
		treeViewAdv.Dock = DockStyle.Fill;
		treeViewAdv.DragDropMarkColor = Color.Black;
		treeViewAdv.LineColor = SystemColors.ControlDark;
		treeViewAdv.Location = new Point(0, 0);
		treeViewAdv.Model = null;
		treeViewAdv.Name = "treeViewAdv";
		treeViewAdv.SelectedNode = null;
		treeViewAdv.Size = new Size(392, 150);
		treeViewAdv.TabIndex = 0;
		treeViewAdv.Text = "treeViewAdv1";
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(treeViewAdv);
		Name = "RoleSelectorControl";
		Size = new Size(392, 150);
		ResumeLayout(false);
	}
}
