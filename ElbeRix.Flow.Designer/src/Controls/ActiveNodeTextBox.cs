/*
 * Tree label control that shows the node whose identifier equals ActiveIdentifier in bold, and
 * gives application package nodes a smaller font. MeasureSize, HasCustomFont and GetCustomFont all
 * go through IsActive, so the measured width and the drawn font agree. CreateEditor gives package
 * nodes and locked package folders a disabled text box, so their labels cannot be renamed.
 */
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using System;
using ElbeRix.Flow.Designer.Model.Nodes;

namespace ElbeRix.Flow.Designer.Controls
{
    class ActiveNodeTextBox : NodeTextBox
    {
        private static readonly Font ActiveFont = new Font("Segoe UI", 9.25f, FontStyle.Bold, GraphicsUnit.Point);
        private static readonly Font ActiveFontPS = new Font("Segoe UI", 8.25f, FontStyle.Bold, GraphicsUnit.Point);
        private static readonly Font FontPS = new Font("Segoe UI", 7.25f, FontStyle.Regular, GraphicsUnit.Point);
        public Guid ActiveIdentifier { get; set; }

        /// <summary>
        /// For the active node, context.Font is set to the bold font before measuring, so the label
        /// size allows for the wider bold text instead of the regular width.
        /// </summary>
        public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
        {
            var idNode = node.Tag as IdentifiableTreeNode;

            if (IsActive(idNode))
            {
                context.Font = ActiveFont;
                return base.GetLabelSize(node, context);
            }
            return base.MeasureSize(node, context);
        }

        /// <summary>
        /// The disabled text box still shows the current label, so the edit gesture opens but
        /// nothing can be typed.
        /// </summary>
        protected override Control CreateEditor(TreeNodeAdv node)
        {
            if (node?.Tag is ServerApplicationPackageTreeNode || ((node?.Tag as ServerApplicationPackageFolderTreeNode)?.Locked ?? false))
            {
                var textBox = CreateTextBox();
                textBox.TextAlign = base.TextAlign;
                textBox.Text = GetLabel(node);
                textBox.Enabled = false;
                return textBox;
            }

            return base.CreateEditor(node);
        }

        /// <summary>
        /// Package nodes always take the custom-font path, even when inactive, so they get the
        /// smaller 7.25 pt font instead of the base font.
        /// </summary>
        protected override bool HasCustomFont(TreeNodeAdv node)
        {
            if (node?.Tag is ServerApplicationPackageTreeNode)
            {
                return true;
            }
            return IsActive(node?.Tag as IdentifiableTreeNode);
        }
        protected override Font GetCustomFont(TreeNodeAdv node)
        {
            if (node?.Tag is ServerApplicationPackageTreeNode)
            {
                return IsActive(node?.Tag as IdentifiableTreeNode) ? ActiveFontPS : FontPS;
            }
            return IsActive(node?.Tag as IdentifiableTreeNode) ? ActiveFont : base.Font;
        }

        /// <summary>
        /// Guid.Empty in ActiveIdentifier means no node is active, even if a node's identifier is
        /// also Guid.Empty.
        /// </summary>
        private bool IsActive(IdentifiableTreeNode idNode)
        {
            return idNode != null && idNode.Identifier == ActiveIdentifier && ActiveIdentifier != Guid.Empty;
        }
    }
}
