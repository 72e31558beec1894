// Replacement for DockPanelSuite's VS2012 light theme (not served for net48): a dock window (left, right,
// top, bottom or document area) as the theme creates it; the library lays out its panes and splitter.

namespace WeifenLuo.WinFormsUI.Docking
{
    internal sealed class VS2012DockWindow : DockWindow
    {
        public VS2012DockWindow(DockPanel dockPanel, DockState dockState) : base(dockPanel, dockState)
        {
            BackColor = dockPanel.Theme.ColorPalette?.MainWindowActive.Background ?? VS2012Colors.Background;
        }
    }
}
