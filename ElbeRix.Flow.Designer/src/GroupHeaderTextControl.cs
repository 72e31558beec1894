/*
 * Tree node text control that shows a TimeLineGroupHeader's text as the label and an empty string
 * for any other node tag; it only displays text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Model.Nodes;

namespace ElbeRix.Flow.Designer
{
    class GroupHeaderTextControl : BaseTextControl
    {
        public override string GetLabel(TreeNodeAdv node)
        {
            var item = node.Tag as TimeLineGroupHeader;
            if (item != null)
            {
                return item.Text;
            }

            return string.Empty;
        }

        /// <summary>
        /// Editing is not supported: this method and the three editor members below throw
        /// NotSupportedException whenever they are called.
        /// </summary>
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
