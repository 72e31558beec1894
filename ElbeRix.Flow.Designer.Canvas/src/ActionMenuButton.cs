/*
 * A clickable icon button shown in an action menu. The owning menu assigns HitArea, hit testing
 * checks only that rectangle, and Clicked is raised only while Enabled is true.
 */
using System;
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas.Items;
using PdfSharp.Drawing;

namespace ElbeRix.Flow.Designer.Canvas
{
    public class ActionMenuButton : CanvasItem
    {
        public event EventHandler Clicked;

        // 按钮图标
        public Image Icon { get; set; }

        // 按钮是否可用
        public bool Enabled { get; set; }

        // 是否为鼠标悬停状态（保持悬停高亮）
        public bool Hover { get; set; }

        // 是否为已选中状态
        public bool Selected { get; set; }

        public RectangleF HitArea { get; set; }

        // 触发点击事件
        internal void OnClicked()
        {
            // A click on a disabled button is dropped without notice, so callers can send every
            // click here without checking its state first.
            if (Enabled)
                Clicked?.Invoke(this, EventArgs.Empty);
        }

        public override void Render(Graphics g, RenderState state, bool renderAsImage)
        {
            throw new NotImplementedException();
        }

        public override void RenderAsPdf(XGraphics g, RenderState state, bool printFriendly)
        {
            throw new NotImplementedException();
        }

        public override void RenderAsMiniature(Graphics g, float scale)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Hit testing ignores Enabled, so a disabled button still reports a hit and only OnClicked
        /// filters it out.
        /// </summary>
        public override bool HitTest(PointF point)
        {
            return HitArea.Contains(point);
        }
    }
}
