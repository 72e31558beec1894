// Stand-in for Aga.Controls.Tree.NodeControls.EditorContext (Aga.Controls is not served for net48).
using System.Drawing;
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
    public struct EditorContext
    {
        public TreeNodeAdv CurrentNode { get; set; }

        public Control Editor { get; set; }

        public NodeControl Owner { get; set; }

        public Rectangle Bounds { get; set; }

        public DrawContext DrawContext { get; set; }
    }
}
