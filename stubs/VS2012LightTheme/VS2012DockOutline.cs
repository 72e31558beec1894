// Replacement for DockPanelSuite's VS2012 light theme (not served for net48): the translucent blue area
// that shows, while a window is dragged, where it would dock or float if dropped.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal sealed class VS2012DockOutline : DockOutlineBase
    {
        private DragForm form;

        private DragForm Form
        {
            get
            {
                if (form == null || form.IsDisposed)
                {
                    form = new DragForm { BackColor = VS2012Colors.Blue, Opacity = 0.35 };
                    form.BackgroundColor = VS2012Colors.Blue;
                }

                return form;
            }
        }

        protected override void OnShow()
        {
            if (SameAsOldValue && Form.Visible)
                return;

            var bounds = TargetBounds();
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                OnClose();
                return;
            }

            Form.Bounds = bounds;
            if (!Form.Visible)
                Form.Show(false);
        }

        protected override void OnClose()
        {
            if (form != null && !form.IsDisposed)
                form.Hide();
        }

        /// <summary>The screen area the dragged window would take.</summary>
        private Rectangle TargetBounds()
        {
            if (DockTo is DockPane pane)
                return PaneTarget(pane);
            if (DockTo is DockPanel panel)
                return PanelTarget(panel);
            return FloatWindowBounds;
        }

        private Rectangle PaneTarget(DockPane pane)
        {
            var area = pane.RectangleToScreen(pane.ClientRectangle);
            switch (Dock)
            {
                case DockStyle.Left:
                    return new Rectangle(area.Left, area.Top, area.Width / 2, area.Height);
                case DockStyle.Right:
                    return new Rectangle(area.Left + area.Width / 2, area.Top, area.Width - area.Width / 2, area.Height);
                case DockStyle.Top:
                    return new Rectangle(area.Left, area.Top, area.Width, area.Height / 2);
                case DockStyle.Bottom:
                    return new Rectangle(area.Left, area.Top + area.Height / 2, area.Width, area.Height - area.Height / 2);
                default:
                    return area;
            }
        }

        private Rectangle PanelTarget(DockPanel panel)
        {
            // A drop on the panel's edge docks beside everything (full edge) or beside the documents only.
            var area = panel.RectangleToScreen(FlagFullEdge ? panel.DockArea : panel.DocumentWindowBounds);
            if (Dock == DockStyle.Fill)
                return panel.RectangleToScreen(panel.DocumentWindowBounds);

            int Size(double portion, int whole) => (int)Math.Max(20, portion > 1 ? portion : portion * whole);
            switch (Dock)
            {
                case DockStyle.Left:
                    return new Rectangle(area.Left, area.Top, Math.Min(area.Width, Size(panel.DockLeftPortion, panel.Width)), area.Height);
                case DockStyle.Right:
                {
                    int width = Math.Min(area.Width, Size(panel.DockRightPortion, panel.Width));
                    return new Rectangle(area.Right - width, area.Top, width, area.Height);
                }
                case DockStyle.Top:
                    return new Rectangle(area.Left, area.Top, area.Width, Math.Min(area.Height, Size(panel.DockTopPortion, panel.Height)));
                case DockStyle.Bottom:
                {
                    int height = Math.Min(area.Height, Size(panel.DockBottomPortion, panel.Height));
                    return new Rectangle(area.Left, area.Bottom - height, area.Width, height);
                }
                default:
                    return Rectangle.Empty;
            }
        }
    }
}
