// Stand-in for Aga.Controls.Tree.NodeControls.NodeTextBox (Aga.Controls is not served for net48).
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// Text cell edited with a TextBox.
    /// </summary>
    public class NodeTextBox : BaseTextControl
    {
        protected virtual TextBox CreateTextBox()
        {
            return new TextBox();
        }

        protected override Control CreateEditor(TreeNodeAdv node)
        {
            var textBox = this.CreateTextBox();
            textBox.TextAlign = this.TextAlign;
            textBox.Text = this.GetLabel(node);
            return textBox;
        }

        protected override void DoApplyChanges(TreeNodeAdv node, Control editor)
        {
            var text = (editor as TextBox)?.Text;
            if (this.GetLabel(node) != (text ?? string.Empty))
            {
                this.SetValue(node, text);
                this.OnLabelChanged();
            }
        }
    }
}
