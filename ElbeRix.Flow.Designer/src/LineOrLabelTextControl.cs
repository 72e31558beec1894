/*
 * Tree node text control that draws group-header rows as a thin gray horizontal rule instead of
 * text, and shows the flow version matching ActiveVersion in bold. MeasureSize, HasCustomFont and
 * GetCustomFont all apply the same active-version test, so measuring and drawing use the same bold
 * font. Other nodes fall through to the base text behavior, and editing is not supported.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Model.Nodes;

namespace ElbeRix.Flow.Designer
{
    class LineOrLabelTextControl : BaseTextControl
    {
        private static readonly Brush LineBrush = new SolidBrush(Color.FromArgb(198, 198, 198));
        private static readonly Font ActiveFont = new Font("Segoe UI", 9.25f, FontStyle.Bold, GraphicsUnit.Point);
        /// <summary>
        /// Set by the owner. It defaults to Guid.Empty, and only a FlowVersionNode with an equal
        /// VersionIdentifier is treated as active.
        /// </summary>
        public Guid ActiveVersion { get; set; }

        public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
        {
            if (node.Tag is TimeLineGroupHeader)
            {
                // Fixed size, so the width of the rule does not depend on any label text.
                return new Size(130, 16);
            }

            if (node.Tag is FlowVersionNode flowNode && flowNode.VersionIdentifier == ActiveVersion)
            {
                // The bold font goes into the context before measuring, so the measured label
                // width fits the bold text that is drawn later.
                context.Font = LineOrLabelTextControl.ActiveFont;
                return GetLabelSize(node, context);
            }

            return base.MeasureSize(node, context);
        }

        public override void Draw(TreeNodeAdv node, DrawContext context)
        {
            if (node.Tag is TimeLineGroupHeader)
            {
                var bounds = context.Bounds;
                // One-pixel rule across the full width at mid-height: with Y 20 and Height 16 it
                // is drawn at Y 27.
                var lineBounds = new Rectangle(bounds.X, bounds.Y + bounds.Height / 2 - 1, bounds.Width, 1);
                context.Graphics.FillRectangle(LineBrush, lineBounds);
                return;
            }

            base.Draw(node, context);
        }

        protected override bool HasCustomFont(TreeNodeAdv node)
        {
            return node.Tag is FlowVersionNode flowNode && flowNode.VersionIdentifier == ActiveVersion;
        }

        protected override Font GetCustomFont(TreeNodeAdv node)
        {
            if (node.Tag is FlowVersionNode flowNode && flowNode.VersionIdentifier == ActiveVersion)
            {
                return LineOrLabelTextControl.ActiveFont;
            }

            return base.Font;
        }

        protected override Size CalculateEditorSize(EditorContext context)
        {
            throw new NotSupportedException();
        }

        protected override void DoApplyChanges(TreeNodeAdv node, Control editor)
        {
            throw new NotSupportedException();
        }

        protected override Control CreateEditor(TreeNodeAdv node)
        {
            throw new NotSupportedException();
        }

        protected override void DisposeEditor(Control editor)
        {
            throw new NotSupportedException();
        }
    }
}
