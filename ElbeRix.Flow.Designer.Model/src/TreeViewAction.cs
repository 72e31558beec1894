/*
 * Internal list of change kinds: insert, update, node update and remove.
 */
namespace ElbeRix.Flow.Designer.Model
{
    enum TreeViewAction
    {
        Insert,
        Update,
        UpdateNode,
        Remove,
    }
}
