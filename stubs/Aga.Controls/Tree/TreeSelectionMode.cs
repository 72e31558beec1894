// Stand-in for Aga.Controls.Tree.TreeSelectionMode (Aga.Controls is not served for net48).
namespace Aga.Controls.Tree
{
    public enum TreeSelectionMode
    {
        Single,
        Multi,
        MultiSameParent
    }
}
