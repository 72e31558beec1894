// Replacement for DockPanelSuite's VS2012 light theme (not served for net48): the strips along the panel's
// edges that list auto-hidden windows as flat tabs with a coloured bar; the library's base shows a window
// when its tab is clicked (HitTest).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal sealed class VS2012AutoHideStrip : AutoHideStripBase
    {
        private const int TabPadding = 8;
        private const int TabGap = 2;
        private const int PaneGap = 10;
        private const int StripPadding = 4;

        private static readonly DockState[] States =
        {
            DockState.DockTopAutoHide, DockState.DockBottomAutoHide, DockState.DockLeftAutoHide, DockState.DockRightAutoHide
        };

        private readonly List<KeyValuePair<IDockContent, Rectangle>> tabBounds = new List<KeyValuePair<IDockContent, Rectangle>>();
        private readonly List<KeyValuePair<IDockContent, DockState>> tabStates = new List<KeyValuePair<IDockContent, DockState>>();
        private IDockContent hoverContent;

        public VS2012AutoHideStrip(DockPanel panel) : base(panel)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = VS2012Colors.Background;
        }

        private AutoHideStripSkin Skin => DockPanel.Theme.Skin.AutoHideStripSkin;

        private Font TextFont => Skin.TextFont ?? Font;

        private int LineWidth => DockPanel.Theme.Measures.AutoHideTabLineWidth;

        protected override int MeasureHeight() => Math.Max(TextFont.Height, 12) + LineWidth + 6;

        protected override void OnRefreshChanges()
        {
            CalculateTabs();
            Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            CalculateTabs();
            KeepBehindDockWindows();
        }

        /// <summary>
        /// The strip spans the whole panel and relies on its Region to let the dock windows show; where
        /// a child control's Region does not clip (Mono), it must lie behind them instead.
        /// </summary>
        private void KeepBehindDockWindows()
        {
            var parent = Parent;
            if (parent != null && parent.Controls.GetChildIndex(this) != parent.Controls.Count - 1)
                SendToBack();
        }

        protected override Rectangle GetTabBounds(Tab tab)
        {
            foreach (var entry in tabBounds)
            {
                if (entry.Key == tab.Content)
                    return entry.Value;
            }

            return Rectangle.Empty;
        }

        protected override IDockContent HitTest(Point point)
        {
            foreach (var entry in tabBounds)
            {
                if (entry.Value.Contains(point))
                    return entry.Key;
            }

            return null;
        }

        private static bool IsVertical(DockState state) => state == DockState.DockLeftAutoHide || state == DockState.DockRightAutoHide;

        private void CalculateTabs()
        {
            tabBounds.Clear();
            tabStates.Clear();
            foreach (var state in States)
            {
                var strip = GetTabStripRectangle(state);
                if (strip.Width <= 0 || strip.Height <= 0)
                    continue;
                bool vertical = IsVertical(state);
                int pos = (vertical ? strip.Top : strip.Left) + StripPadding;
                foreach (var pane in GetPanes(state))
                {
                    foreach (var tab in pane.AutoHideTabs)
                    {
                        var text = tab.Content.DockHandler.TabText ?? string.Empty;
                        int length = TextRenderer.MeasureText(text, TextFont, Size.Empty, TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix).Width + 2 * TabPadding;
                        var bounds = vertical
                            ? new Rectangle(strip.Left, pos, strip.Width, length)
                            : new Rectangle(pos, strip.Top, length, strip.Height);
                        tabBounds.Add(new KeyValuePair<IDockContent, Rectangle>(tab.Content, bounds));
                        tabStates.Add(new KeyValuePair<IDockContent, DockState>(tab.Content, state));
                        pos += length + TabGap;
                    }

                    pos += PaneGap;
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var content = HitTest(e.Location);
            if (content != hoverContent)
            {
                hoverContent = content;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (hoverContent != null)
            {
                hoverContent = null;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var background = Skin.DockStripBackground;
            var rect = ClientRectangle;
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            using (var brush = new LinearGradientBrush(rect, background.StartColor, background.EndColor, LinearGradientMode.Vertical))
                g.FillRectangle(brush, rect);

            for (int i = 0; i < tabBounds.Count; i++)
                DrawTab(g, tabBounds[i].Key, tabBounds[i].Value, tabStates[i].Value);
        }

        private void DrawTab(Graphics g, IDockContent content, Rectangle bounds, DockState state)
        {
            bool active = content == DockPanel.ActiveAutoHideContent || content == hoverContent;
            var lineColor = active ? VS2012Colors.HoverBlue : Skin.DockStripGradient.StartColor;
            var textColor = active ? VS2012Colors.HoverBlue : Skin.TabGradient.TextColor;

            // The bar lies along the panel's outer edge.
            Rectangle line, textArea;
            int w = LineWidth;
            switch (state)
            {
                case DockState.DockLeftAutoHide:
                    line = new Rectangle(bounds.Left, bounds.Top, w, bounds.Height);
                    textArea = new Rectangle(bounds.Left + w, bounds.Top, bounds.Width - w, bounds.Height);
                    break;
                case DockState.DockRightAutoHide:
                    line = new Rectangle(bounds.Right - w, bounds.Top, w, bounds.Height);
                    textArea = new Rectangle(bounds.Left, bounds.Top, bounds.Width - w, bounds.Height);
                    break;
                case DockState.DockTopAutoHide:
                    line = new Rectangle(bounds.Left, bounds.Top, bounds.Width, w);
                    textArea = new Rectangle(bounds.Left, bounds.Top + w, bounds.Width, bounds.Height - w);
                    break;
                default:
                    line = new Rectangle(bounds.Left, bounds.Bottom - w, bounds.Width, w);
                    textArea = new Rectangle(bounds.Left, bounds.Top, bounds.Width, bounds.Height - w);
                    break;
            }

            using (var brush = new SolidBrush(lineColor))
                g.FillRectangle(brush, line);

            string text = content.DockHandler.TabText ?? string.Empty;
            if (!IsVertical(state))
            {
                TextRenderer.DrawText(g, text, TextFont, textArea, textColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                return;
            }

            // Side strips read top to bottom: the text is drawn turned by 90 degrees.
            var state0 = g.Save();
            g.TranslateTransform(textArea.Left + textArea.Width, textArea.Top);
            g.RotateTransform(90);
            var turned = new Rectangle(0, 0, textArea.Height, textArea.Width);
            using (var brush = new SolidBrush(textColor))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
                g.DrawString(text, TextFont, brush, turned, format);
            g.Restore(state0);
        }
    }
}
