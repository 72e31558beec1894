using Aga.Controls.Tree;

namespace ElbeRix.Flow.Designer.Model
{
    /// <summary>
    /// Node to load versions
    /// </summary>
    public class LoadMoreNode : Node
    {
        /// <summary>
        /// The label text is fixed here and shown as the node's text.
        /// </summary>
        public LoadMoreNode()
            : base("Load all versions")
        {
        }
    }
}
