// Stand-in for Aga.Controls.Tree.DropPosition (Aga.Controls is not served for net48).
namespace Aga.Controls.Tree
{
    /// <summary>
    /// Where a dragged item would land: on, before or after a node.
    /// </summary>
    public struct DropPosition
    {
        public TreeNodeAdv Node { get; set; }

        public NodePosition Position { get; set; }

        public float Top { get; set; }

        public float Bottom { get; set; }
    }
}
