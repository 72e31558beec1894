// Replacement for DockPanelSuite's VS2012 light theme (not served for net48): the tab strip of a pane.
// Document panes get flat tabs on top, with a close glyph on the selected and the hovered tab and a
// window list when tabs overflow; tool window panes get small tabs at the bottom once they hold two
// or more windows. The library's base activates and drags tabs through HitTest. The panel's active
// document follows the tab made active here (see FollowActiveContent).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal sealed class VS2012DockPaneStrip : DockPaneStripBase
    {
        private const int DocumentTabPadding = 8;
        private const int ToolTabPadding = 6;
        private const int IconSize = 16;
        private const int CloseGlyphSize = 14;
        private const int MinToolTabWidth = 24;
        private const int ActiveLineHeight = 2;

        private readonly VS2012GlyphButton windowListButton;
        private readonly ContextMenuStrip windowList = new ContextMenuStrip();
        private int firstVisibleTab;
        private int hoverTab = -1;
        private int pressedCloseTab = -1;
        private bool overflow;

        public VS2012DockPaneStrip(DockPane pane) : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            windowListButton = new VS2012GlyphButton(VS2012Glyph.WindowList, () => TabSkin(false, false).TextColor) { Visible = false };
            windowListButton.Click += WindowListButton_Click;
            Controls.Add(windowListButton);
        }

        private DockPanelSkin Skin => DockPane.DockPanel.Theme.Skin;

        private bool IsDocument => Appearance == DockPane.AppearanceStyle.Document;

        private Font TextFont => Skin.DockPaneStripSkin.TextFont ?? Font;

        private DockPaneStripGradient Gradients => IsDocument
            ? Skin.DockPaneStripSkin.DocumentGradient
            : Skin.DockPaneStripSkin.ToolWindowGradient;

        /// <summary>The selected document tab is drawn in the active colours while its pane has the focus.</summary>
        private bool PaneActive => DockPane.IsActivated;

        private TabGradient TabSkin(bool selected, bool hovered)
        {
            if (selected)
                return PaneActive || !IsDocument ? Gradients.ActiveTabGradient : Gradients.InactiveTabGradient;
            if (hovered)
                return Gradients.HoverTabGradient;
            return null;
        }

        private Color SelectedFill(TabGradient gradient) =>
            gradient == Gradients.InactiveTabGradient ? gradient.EndColor : gradient.StartColor;

        private Color UnselectedText => IsDocument ? VS2012Colors.Text : Gradients.InactiveTabGradient.TextColor;

        protected override int MeasureHeight()
        {
            if (IsDocument)
                return Math.Max(TextFont.Height, IconSize) + 6 + ActiveLineHeight;
            return Tabs.Count <= 1 ? 0 : Math.Max(TextFont.Height, 13) + 8;
        }

        protected override void OnRefreshChanges()
        {
            CalculateTabs();
            Invalidate();
            FollowActiveContent();
        }

        /// <summary>
        /// Under Mono the library tracks no focus: a tab click or DockContent.Activate only sets the
        /// pane's active content, and DockPanel.ActiveDocument (with ActiveDocumentChanged) is worked
        /// out again only when the panel's layout resumes. So it is resumed whenever this document
        /// pane's active content is not the panel's active document.
        /// </summary>
        private void FollowActiveContent()
        {
            var panel = DockPane.DockPanel;
            if (DockPane.DockState != DockState.Document || DockPane.ActiveContent == panel.ActiveDocument
                || (panel.ActiveDocumentPane != null && panel.ActiveDocumentPane != DockPane))
                return;
            panel.SuspendLayout(true);
            panel.ResumeLayout(true, true);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            CalculateTabs();
            base.OnLayout(levent);
        }

        protected override void EnsureTabVisible(IDockContent content)
        {
            int index = Tabs.IndexOf(content);
            if (index < 0)
                return;
            if (index < firstVisibleTab)
                firstVisibleTab = index;
            CalculateTabs();
            while (IsDocument && firstVisibleTab < index && !Tabs[index].Rectangle.HasValue)
            {
                firstVisibleTab++;
                CalculateTabs();
            }

            Invalidate();
        }

        protected override int HitTest(Point point)
        {
            for (int i = 0; i < Tabs.Count; i++)
            {
                var rect = Tabs[i].Rectangle;
                if (rect.HasValue && rect.Value.Contains(point))
                    return i;
            }

            return -1;
        }

        protected override Rectangle GetTabBounds(Tab tab) => tab.Rectangle ?? Rectangle.Empty;

        public override GraphicsPath GetOutline(int index)
        {
            // The pane's area plus, for a real tab, the tab itself, in screen coordinates.
            var path = new GraphicsPath();
            var paneRect = DockPane.RectangleToScreen(DockPane.DisplayingRectangle);
            path.AddRectangle(paneRect);
            if (index >= 0 && index < Tabs.Count && Tabs[index].Rectangle.HasValue)
                path.AddRectangle(RectangleToScreen(Tabs[index].Rectangle.Value));
            return path;
        }

        private int TabWidth(Tab tab)
        {
            var text = tab.Content.DockHandler.TabText ?? string.Empty;
            int width = TextRenderer.MeasureText(text, TextFont, Size.Empty, TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix).Width;
            if (!IsDocument)
                return width + 2 * ToolTabPadding;
            width += 2 * DocumentTabPadding + CloseGlyphSize + 2;
            if (DockPane.DockPanel.ShowDocumentIcon && tab.Content.DockHandler.Icon != null)
                width += IconSize + 3;
            return width;
        }

        private void CalculateTabs()
        {
            if (IsDocument)
                CalculateDocumentTabs();
            else
                CalculateToolTabs();
        }

        private void CalculateDocumentTabs()
        {
            int count = Tabs.Count;
            firstVisibleTab = Math.Max(0, Math.Min(firstVisibleTab, count - 1));
            int buttonSize = Math.Max(13, Height - ActiveLineHeight - 6);
            int right = ClientRectangle.Right - buttonSize - 4;
            int x = ClientRectangle.Left + 2;
            int tabHeight = Height - ActiveLineHeight;
            overflow = firstVisibleTab > 0;
            for (int i = 0; i < count; i++)
            {
                if (i < firstVisibleTab)
                {
                    Tabs[i].Rectangle = null;
                    continue;
                }

                int width = TabWidth(Tabs[i]);
                if (x + width > right && i > firstVisibleTab)
                {
                    Tabs[i].Rectangle = null;
                    overflow = true;
                    continue;
                }

                Tabs[i].Rectangle = new Rectangle(x, 0, Math.Min(width, Math.Max(0, right - x)), tabHeight);
                x += width + 1;
            }

            windowListButton.Visible = overflow;
            windowListButton.Bounds = new Rectangle(ClientRectangle.Right - buttonSize - 2, (tabHeight - buttonSize) / 2, buttonSize, buttonSize);
        }

        private void CalculateToolTabs()
        {
            windowListButton.Visible = false;
            int count = Tabs.Count;
            if (count == 0)
                return;
            var widths = new int[count];
            int total = 0;
            for (int i = 0; i < count; i++)
            {
                widths[i] = TabWidth(Tabs[i]);
                total += widths[i];
            }

            int available = Math.Max(0, ClientRectangle.Width - 4);
            int x = ClientRectangle.Left + 2;
            for (int i = 0; i < count; i++)
            {
                // Too little room: every tab shrinks in proportion, down to a minimum.
                int width = total <= available ? widths[i] : Math.Max(MinToolTabWidth, widths[i] * available / total);
                Tabs[i].Rectangle = new Rectangle(x, 0, width, Height - 2);
                x += width;
            }
        }

        private Rectangle CloseGlyphBounds(Rectangle tab) =>
            new Rectangle(tab.Right - DocumentTabPadding / 2 - CloseGlyphSize, tab.Top + (tab.Height - CloseGlyphSize) / 2, CloseGlyphSize, CloseGlyphSize);

        private bool ShowsClose(int index) =>
            IsDocument && (Tabs[index].Content == DockPane.ActiveContent || index == hoverTab)
            && Tabs[index].Content.DockHandler.CloseButton && Tabs[index].Content.DockHandler.CloseButtonVisible;

        private int CloseGlyphAt(Point point)
        {
            int index = HitTest(point);
            if (index < 0 || !ShowsClose(index))
                return -1;
            return CloseGlyphBounds(Tabs[index].Rectangle.Value).Contains(point) ? index : -1;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A press on a close glyph must neither activate nor start dragging the tab.
            if (e.Button == MouseButtons.Left && (pressedCloseTab = CloseGlyphAt(e.Location)) >= 0)
            {
                Invalidate();
                return;
            }

            base.OnMouseDown(e);
            FollowActiveContent();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            int pressed = pressedCloseTab;
            pressedCloseTab = -1;
            if (pressed >= 0)
            {
                if (e.Button == MouseButtons.Left && CloseGlyphAt(e.Location) == pressed)
                    TryCloseTab(pressed);
                Invalidate();
                return;
            }

            if (e.Button == MouseButtons.Middle && IsDocument)
            {
                int index = HitTest(e.Location);
                if (index >= 0)
                {
                    TryCloseTab(index);
                    return;
                }
            }

            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int index = HitTest(e.Location);
            if (index != hoverTab)
            {
                hoverTab = index;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (hoverTab != -1)
            {
                hoverTab = -1;
                Invalidate();
            }
        }

        private void WindowListButton_Click(object sender, EventArgs e)
        {
            windowList.Items.Clear();
            for (int i = 0; i < Tabs.Count; i++)
            {
                var content = Tabs[i].Content;
                var item = new ToolStripMenuItem(content.DockHandler.TabText, content.DockHandler.Icon?.ToBitmap())
                {
                    Tag = content,
                    Checked = content == DockPane.ActiveContent
                };
                item.Click += (s, args) =>
                {
                    var picked = (IDockContent)((ToolStripItem)s).Tag;
                    DockPane.ActiveContent = picked;
                    picked.DockHandler.Activate();
                };
                windowList.Items.Add(item);
            }

            windowList.Show(windowListButton, new Point(windowListButton.Width - windowList.PreferredSize.Width, windowListButton.Height));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var rect = ClientRectangle;
            if (rect.Width <= 0 || rect.Height <= 0)
                return;

            var strip = Gradients.DockStripGradient;
            using (var brush = new LinearGradientBrush(rect, strip.StartColor, strip.EndColor, strip.LinearGradientMode))
                g.FillRectangle(brush, rect);

            if (IsDocument)
            {
                // The line under the tabs carries the selected tab's colour across the strip.
                var lineColor = SelectedFill(TabSkin(true, false));
                using (var brush = new SolidBrush(lineColor))
                    g.FillRectangle(brush, rect.Left, rect.Bottom - ActiveLineHeight, rect.Width, ActiveLineHeight);
            }

            for (int i = 0; i < Tabs.Count; i++)
            {
                if (Tabs[i].Rectangle.HasValue)
                    DrawTab(g, i, Tabs[i].Rectangle.Value);
            }
        }

        private void DrawTab(Graphics g, int index, Rectangle bounds)
        {
            var content = Tabs[index].Content;
            bool selected = content == DockPane.ActiveContent;
            bool hovered = index == hoverTab;
            var skin = TabSkin(selected, hovered);
            var textColor = skin?.TextColor ?? UnselectedText;

            if (skin != null)
            {
                using (var brush = new SolidBrush(selected ? SelectedFill(skin) : skin.StartColor))
                    g.FillRectangle(brush, bounds);
            }

            int left = bounds.Left + (IsDocument ? DocumentTabPadding : ToolTabPadding);
            int right = bounds.Right - (IsDocument ? DocumentTabPadding / 2 + CloseGlyphSize + 2 : ToolTabPadding);
            if (IsDocument && DockPane.DockPanel.ShowDocumentIcon && content.DockHandler.Icon != null)
            {
                g.DrawIcon(content.DockHandler.Icon, new Rectangle(left, bounds.Top + (bounds.Height - IconSize) / 2, IconSize, IconSize));
                left += IconSize + 3;
            }

            var textRect = new Rectangle(left, bounds.Top, Math.Max(0, right - left), bounds.Height);
            var flags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            TextRenderer.DrawText(g, content.DockHandler.TabText ?? string.Empty, TextFont, textRect, textColor, flags);

            if (ShowsClose(index))
            {
                var glyph = CloseGlyphBounds(bounds);
                if (index == pressedCloseTab)
                {
                    using (var brush = new SolidBrush(Color.FromArgb(90, textColor)))
                        g.FillRectangle(brush, glyph);
                }

                VS2012Glyphs.Draw(g, VS2012Glyph.Close, glyph, textColor);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                windowList.Dispose();
            base.Dispose(disposing);
        }
    }
}
