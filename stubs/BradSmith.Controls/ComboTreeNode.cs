// Replacement for BradSmith.Controls.ComboTreeNode (not served by any registry): one entry of a ComboTreeBox.
namespace BradSmith.Controls
{
    public class ComboTreeNode
    {
        public ComboTreeNode(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        /// <summary>Index into the owning box's <see cref="ComboTreeBox.Images"/>; -1 for none.</summary>
        public int ImageIndex { get; set; } = -1;

        public object Tag { get; set; }

        public override string ToString() => Text;
    }
}
