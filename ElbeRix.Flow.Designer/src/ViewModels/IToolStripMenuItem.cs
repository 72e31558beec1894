using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.ViewModels
{
    /// <summary>
    /// Describes one entry of the server content context menu; the view turns it into a
    /// ToolStripMenuItem and wires its actions.
    /// </summary>
    public interface IToolStripMenuItem
    {
        string Name { get; }

        string Text { get; }

        bool Enabled { get; }

        bool HasAction { get; }

        bool HasDelegatedAction { get; }

        IEnumerable<IToolStripMenuItem> SubItems { get; }

        void Action();

        Task DelegatedAction();
    }
}
