// Stand-in for Aga.Controls.Tree.IToolTipProvider (Aga.Controls is not served for net48).
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
    public interface IToolTipProvider
    {
        string GetToolTip(TreeNodeAdv node, NodeControl nodeControl);
    }
}
