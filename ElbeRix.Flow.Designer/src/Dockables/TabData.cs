using System;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Dockables
{
    using ElbeRix.Flow.Designer.Debugging;

    /// <summary>
    /// Holds a debug tab with its execution listener and a hidden flag; a new entry always starts
    /// visible.
    /// </summary>
    class TabData
    {
        public TabData(TabPage tab, DebugExecutionListener listener)
        {
            this.Tab = tab;
            this.Listener = listener;
            this.IsHidden = false;
        }

        public TabPage Tab { get; set; }

        public Boolean IsHidden { get; set; }

        /// <summary>
        /// Setting this to null marks the tab as orphaned.
        /// </summary>
        public DebugExecutionListener Listener { get; set; }

        /// <summary>
        ///   A flag that indicates whether the tab has no associated listener.
        /// </summary>
        public Boolean IsOrphaned => Listener == null;
    }
}
