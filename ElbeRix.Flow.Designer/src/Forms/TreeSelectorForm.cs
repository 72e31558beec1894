/*
 * WinForms dialog that wraps a TreeSelectorControl. The constructor builds the layout and makes
 * only SharedRole nodes checkable. It then passes the caller's model and callbacks to the
 * control's Init, expands each node in the control's Nodes, and wires OK to close with
 * DialogResult.OK. GetChecked then forwards to the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Controls;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Dialog showing a tree with checkboxes, all nodes expanded. OK closes it with
    /// DialogResult.OK.
    /// </summary>
    public class TreeSelectorForm : Form
    {
        private IContainer components;
        private Button buttonOK;
        private TreeSelectorControl treeSelectorControl;
        private TableLayoutPanel tableLayoutPanel;

        /// <summary>
        /// This overload passes a showAccessIconFunc that returns false for every node, and
        /// isEditable true.
        /// </summary>
        public TreeSelectorForm(Model.TreeModel model, Func<Model.TreeNode, CheckState> checkedFunc,
            Func<Model.TreeNode, bool> inheritFunc)
            : this(model, checkedFunc, inheritFunc, m => false, true) {}

        public TreeSelectorForm(Model.TreeModel model, Func<Model.TreeNode, CheckState> checkedFunc,
            Func<Model.TreeNode, bool> inheritFunc, Func<Model.TreeNode, bool> showAccessIconFunc, bool isEditable)
        {
            // Must run first, since it creates treeSelectorControl and buttonOK; the handler and
            // Init below would otherwise hit null fields.
            InitializeComponent();

            // Only nodes whose model is a SharedRole get a checkbox. The other nodes only group
            // them.
            this.treeSelectorControl.IsCheckBoxVisibleValueNeeded +=
                (s, e) => e.Value = (e.Node.Tag as Model.TreeNode).Model is ElbeRix.Flow.Communication.DC.Administration.SharedRole;

            treeSelectorControl.Init(model, checkedFunc, inheritFunc, showAccessIconFunc, isEditable);
            foreach (var n in treeSelectorControl.Nodes)
            {
                // Runs after Init, which receives the model the nodes are built from.
                n.IsExpanded = true;
            }
            buttonOK.Click += (sender, args) =>
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            };
        }

        /// <summary>
        /// Read this after the dialog closes to get the nodes the user checked.
        /// </summary>
        public IEnumerable<Model.TreeNode> GetChecked()
        {
            // Forwards straight to the control, so it reflects the check states at the moment of
            // the call.
            return treeSelectorControl.GetChecked();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two row percentages give the tree most of the height. AcceptButton makes Enter act
        /// like clicking OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new Button();
            this.treeSelectorControl = new TreeSelectorControl();
            this.tableLayoutPanel = new TableLayoutPanel();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Location = new Point(241, 235);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(40, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // treeSelectorControl
            // 
            this.treeSelectorControl.Dock = DockStyle.Fill;
            this.treeSelectorControl.Location = new Point(3, 3);
            this.treeSelectorControl.Name = "treeSelectorControl";
            this.treeSelectorControl.Size = new Size(278, 223);
            this.treeSelectorControl.TabIndex = 1;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.buttonOK, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.treeSelectorControl, 0, 0);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Location = new Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 87.76371F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 12.23629F));
            this.tableLayoutPanel.Size = new Size(284, 261);
            this.tableLayoutPanel.TabIndex = 2;
            // 
            // TreeSelectorForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 261);
            this.Controls.Add(this.tableLayoutPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TreeSelectorForm";
            this.ShowIcon = false;
            this.Text = "TreeSelectorForm";
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
