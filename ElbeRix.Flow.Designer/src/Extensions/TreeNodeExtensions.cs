/*
 * Lists a tree node's siblings lazily, previous ones nearest-first and then following ones in
 * order, so for children A, B, C, D the siblings of C are B, A, D.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Extensions
{
    public static class TreeNodeExtensions
    {
        public static IEnumerable<TreeNode> Siblings(this TreeNode node)
        {
            var prev = node;
            while ((prev = prev.PrevNode) != null)
            {
                yield return prev;
            }

            while ((node = node.NextNode) != null)
            {
                yield return node;
            }
        }
    }
}
