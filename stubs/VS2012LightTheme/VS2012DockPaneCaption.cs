// Replacement for DockPanelSuite's VS2012 light theme (not served for net48): the caption bar of a tool
// window pane with its title, grip and the options, auto-hide and close buttons.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal sealed class VS2012DockPaneCaption : DockPaneCaptionBase
    {
        private const int TextGapLeft = 5;
        private const int ButtonGap = 2;

        private readonly VS2012GlyphButton closeButton;
        private readonly VS2012GlyphButton autoHideButton;
        private readonly VS2012GlyphButton optionsButton;

        public VS2012DockPaneCaption(DockPane pane) : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SuspendLayout();
            closeButton = new VS2012GlyphButton(VS2012Glyph.Close, () => CurrentGradient.TextColor);
            autoHideButton = new VS2012GlyphButton(VS2012Glyph.Pinned, () => CurrentGradient.TextColor);
            optionsButton = new VS2012GlyphButton(VS2012Glyph.Options, () => CurrentGradient.TextColor);
            closeButton.Click += (s, e) => DockPane.CloseActiveContent();
            autoHideButton.Click += AutoHideButton_Click;
            optionsButton.Click += (s, e) => ShowTabPageContextMenu(new Point(optionsButton.Left, optionsButton.Bottom));
            Controls.AddRange(new Control[] { closeButton, autoHideButton, optionsButton });
            ResumeLayout();
        }

        private DockPanelSkin Skin => DockPane.DockPanel.Theme.Skin;

        private TabGradient CurrentGradient => DockPane.IsActivated
            ? Skin.DockPaneStripSkin.ToolWindowGradient.ActiveCaptionGradient
            : Skin.DockPaneStripSkin.ToolWindowGradient.InactiveCaptionGradient;

        private Font TextFont => Skin.DockPaneStripSkin.TextFont ?? Font;

        protected override int MeasureHeight() => Math.Max(TextFont.Height, 15) + 6;

        private void AutoHideButton_Click(object sender, EventArgs e)
        {
            DockPane.DockState = DockHelper.ToggleAutoHideState(DockPane.DockState);
            // A window just sent to the edge starts hidden, as the auto-hide strip shows it on demand.
            if (DockHelper.IsDockStateAutoHide(DockPane.DockState))
                DockPane.DockPanel.ActiveAutoHideContent = null;
        }

        protected override void OnRefreshChanges()
        {
            var content = DockPane.ActiveContent;
            closeButton.Visible = content != null && content.DockHandler.CloseButton && content.DockHandler.CloseButtonVisible;
            autoHideButton.Visible = !DockPane.IsFloat && content != null && content.DockHandler.IsDockStateValid(DockHelper.ToggleAutoHideState(DockPane.DockState));
            autoHideButton.Glyph = DockHelper.IsDockStateAutoHide(DockPane.DockState) ? VS2012Glyph.Unpinned : VS2012Glyph.Pinned;
            optionsButton.Visible = HasTabPageContextMenu;
            ArrangeButtons();
            Invalidate(true);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeButtons();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            ArrangeButtons();
            base.OnLayout(levent);
        }

        /// <summary>Places the visible buttons from the right edge inwards.</summary>
        private void ArrangeButtons()
        {
            int size = Math.Max(13, Height - 6);
            int x = ClientRectangle.Right - ButtonGap;
            int y = (Height - size) / 2;
            foreach (var button in new[] { closeButton, autoHideButton, optionsButton })
            {
                if (!button.Visible)
                    continue;
                x -= size;
                button.Bounds = new Rectangle(x, y, size, size);
                x -= ButtonGap;
            }
        }

        private int ButtonsLeft()
        {
            int left = ClientRectangle.Right;
            foreach (var button in new[] { closeButton, autoHideButton, optionsButton })
            {
                if (button.Visible)
                    left = Math.Min(left, button.Left);
            }

            return left;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var gradient = CurrentGradient;
            var rect = ClientRectangle;
            if (rect.Width <= 0 || rect.Height <= 0)
                return;

            // Resizes do not always lay the caption out again (Mono), so the buttons are placed here too.
            ArrangeButtons();
            using (var brush = new LinearGradientBrush(rect, gradient.StartColor, gradient.EndColor, gradient.LinearGradientMode))
                g.FillRectangle(brush, rect);

            var textRect = new Rectangle(rect.Left + TextGapLeft, rect.Top, Math.Max(0, ButtonsLeft() - rect.Left - TextGapLeft - 4), rect.Height);
            var flags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            string text = DockPane.CaptionText ?? string.Empty;
            TextRenderer.DrawText(g, text, TextFont, textRect, gradient.TextColor, flags);

            // A dotted grip fills the caption between the title and the buttons.
            int textWidth = TextRenderer.MeasureText(g, text, TextFont, textRect.Size, flags).Width;
            int gripLeft = textRect.Left + textWidth + 6;
            int gripRight = textRect.Right;
            if (gripRight - gripLeft > 4)
            {
                var gripColor = Color.FromArgb(110, gradient.TextColor);
                using (var brush = new SolidBrush(gripColor))
                {
                    int top = rect.Top + rect.Height / 2 - 2;
                    for (int x = gripLeft; x < gripRight; x += 4)
                    {
                        g.FillRectangle(brush, x, top, 1, 1);
                        g.FillRectangle(brush, x + 2, top + 2, 1, 1);
                        g.FillRectangle(brush, x, top + 4, 1, 1);
                    }
                }
            }
        }
    }
}
