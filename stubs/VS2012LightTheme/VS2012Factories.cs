// Replacement for DockPanelSuite's VS2012 light theme (not served for net48): the factories through which
// the DockPanel asks the theme for its parts.
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal static class VS2012Factories
    {
        public sealed class DockPaneCaptionFactory : DockPanelExtender.IDockPaneCaptionFactory
        {
            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) => new VS2012DockPaneCaption(pane);
        }

        public sealed class DockPaneStripFactory : DockPanelExtender.IDockPaneStripFactory
        {
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane) => new VS2012DockPaneStrip(pane);
        }

        public sealed class AutoHideStripFactory : DockPanelExtender.IAutoHideStripFactory
        {
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) => new VS2012AutoHideStrip(panel);
        }

        public sealed class AutoHideWindowFactory : DockPanelExtender.IAutoHideWindowFactory
        {
            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) => new VS2012AutoHideWindow(panel);
        }

        public sealed class DockWindowFactory : DockPanelExtender.IDockWindowFactory
        {
            public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState) => new VS2012DockWindow(dockPanel, dockState);
        }

        public sealed class WindowSplitterControlFactory : DockPanelExtender.IWindowSplitterControlFactory
        {
            public SplitterBase CreateSplitterControl(ISplitterHost host) => new VS2012WindowSplitter(host);
        }

        public sealed class DockPaneSplitterControlFactory : DockPanelExtender.IDockPaneSplitterControlFactory
        {
            public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane) => new VS2012DockPaneSplitter(pane);
        }

        public sealed class DockOutlineFactory : DockPanelExtender.IDockOutlineFactory
        {
            public DockOutlineBase CreateDockOutline() => new VS2012DockOutline();
        }

        public sealed class DockIndicatorFactory : DockPanelExtender.IDockIndicatorFactory
        {
            public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler dockDragHandler) => new DockPanel.DockDragHandler.DockIndicator(dockDragHandler);
        }

        public sealed class PaneIndicatorFactory : DockPanelExtender.IPaneIndicatorFactory
        {
            public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme) => new VS2012PaneIndicator(theme);
        }

        public sealed class PanelIndicatorFactory : DockPanelExtender.IPanelIndicatorFactory
        {
            public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme) => new VS2012PanelIndicator(style, theme);
        }
    }
}
