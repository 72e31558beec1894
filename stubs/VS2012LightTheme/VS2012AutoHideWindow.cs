// Replacement for DockPanelSuite's VS2012 light theme (not served for net48): the window an auto-hide
// panel slides out in. The library's base holds the splitter and the active pane but leaves placing
// them to the theme.
using System.Drawing;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal sealed class VS2012AutoHideWindow : DockPanel.AutoHideWindowControl
    {
        public VS2012AutoHideWindow(DockPanel dockPanel) : base(dockPanel)
        {
        }

        /// <summary>The splitter goes on the edge toward the documents; the active pane fills the rest, the others wait outside.</summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            DockPadding.All = 0;
            switch (DockState)
            {
                case DockState.DockLeftAutoHide: m_splitter.Dock = DockStyle.Right; break;
                case DockState.DockRightAutoHide: m_splitter.Dock = DockStyle.Left; break;
                case DockState.DockTopAutoHide: m_splitter.Dock = DockStyle.Bottom; break;
                case DockState.DockBottomAutoHide: m_splitter.Dock = DockStyle.Top; break;
            }

            var displaying = DisplayingRectangle;
            var hidden = new Rectangle(-displaying.Width, displaying.Y, displaying.Width, displaying.Height);
            foreach (Control control in Controls)
            {
                if (control is DockPane pane)
                    pane.Bounds = pane == ActivePane ? displaying : hidden;
            }

            base.OnLayout(levent);
        }
    }
}
