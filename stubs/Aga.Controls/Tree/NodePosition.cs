// Stand-in for Aga.Controls.Tree.NodePosition (Aga.Controls is not served for net48).
namespace Aga.Controls.Tree
{
    public enum NodePosition
    {
        Inside,
        Before,
        After
    }
}
