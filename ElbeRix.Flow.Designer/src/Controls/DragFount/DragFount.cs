/*
 * Draws a list control whose items sit in fixed-height rows, each with an optional icon and text,
 * a category header or a separator line. Mouse position is mapped to an item by ItemAtY. A left
 * press on an enabled item raises ItemDrag and then starts a copy drag. A right press opens a menu
 * built from the item's Actions. The hover item is kept in MouseOverItem: mouse move, mouse leave
 * and SetFilter write it, and Render reads it to pick each row's highlight.
 */
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Linq;

namespace ElbeRix.Flow.Designer.Controls.DragFount
{
    /// <summary>
    /// Draws items in equal rows of ItemHeight; the item collection sets the control's height to
    /// ItemHeight times the filtered count.
    /// </summary>
    public class DragFount : Control
    {
        /// <summary>
        /// Raised synchronously just before DoDragDrop, so a handler can fill the event args' Data
        /// to replace the default text payload.
        /// </summary>
        public event EventHandler<DragFountItemDragEventArgs> ItemDrag;
        /// <summary>
        /// Used instead of ImageAttributes whenever the item or the whole control is disabled.
        /// </summary>
        private readonly ImageAttributes _disabledImageAttrs;

        public DragFountItemCollection Items { get; }
        public int ItemHeight { get; set; }
        public ImageAttributes ImageAttributes { get; set; } = new ImageAttributes();
        /// <summary>
        /// Holds an enabled item or null, and Render compares it to each item by reference.
        /// </summary>
        private DragFountItem MouseOverItem { get; set; }
        public ToolTip ToolTip { get; set; }

        public DragFount()
        {
            Items = new DragFountItemCollection(this);
            ItemHeight = 40;
            AllowDrop = true;
            DoubleBuffered = true;
            ToolTip = new ToolTip();

            // Matrix33 scales alpha, so disabled icons draw at 30% opacity.
            var attr = new ColorMatrix { Matrix33 = 0.3f };
            _disabledImageAttrs = new ImageAttributes();
            _disabledImageAttrs.SetColorMatrix(attr, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }

        public void SetFilter(string filter)
        {
            Items.SetFilter(filter);
            // Filtering can put a different item on each row, so the old hover target is dropped
            // before the repaint.
            MouseOverItem = null;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Render(e.Graphics);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
        }

        private DragFountItem ItemAtY(int y)
        {
            // Maps y to a row by its share of the height, for example y 100 in a 200-pixel control
            // with 5 items gives index 2.
            var index = (int)(y / (float)Height * Items.Count);
            // Fractional indexes truncate toward zero, so y just above the top still maps to row
            // 0. A y equal to Height gives Count and returns null, and so does an empty list.
            if ((index >= 0) && (index < Items.Count))
                return Items[index];
            else
                return null;
        }

        protected virtual void OnItemDrag(object sender, DragFountItemDragEventArgs e)
        {
            ItemDrag?.Invoke(sender, e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!Enabled)
                return;

            var overItem = ItemAtY(e.Y);
            if (e.Button == MouseButtons.Right)
            {
                // overItem is used here with no Enabled test, so disabled
                // items still show their actions.
                if (overItem?.Actions == null)
                    return;
                var cm = new ContextMenu();
                // Each dictionary key becomes a menu caption, and clicking that menu item runs its
                // paired action.
                cm.MenuItems.AddRange(overItem.Actions.Select(p => new MenuItem(p.Key, (sender, args) => p.Value())).ToArray());
                cm.Show(this, e.Location);
                return;
            }
            else if (overItem != null && overItem.Enabled)
            {
                var args = new DragFountItemDragEventArgs { Item = overItem };
                OnItemDrag(this, args);
                // Without Data set by an ItemDrag handler, the item text is dragged.
                DoDragDrop(args.Data ?? overItem.Text, DragDropEffects.Copy);
            }
            // Right presses return before this point. DoDragDrop blocks until the drag ends, so
            // for a drag the base handler runs afterwards.
            base.OnMouseDown(e);
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            // A copy effect is offered for any incoming drag, including one started by this
            // control.
            drgevent.Effect = DragDropEffects.Copy;
            base.OnDragEnter(drgevent);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            drgevent.Effect = DragDropEffects.Copy;
            base.OnDragOver(drgevent);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!Enabled)
                return;

            var overItem = ItemAtY(e.Y);
            // Disabled items get no hover highlight.
            if (overItem != null && !overItem.Enabled)
                overItem = null;
            // Skips the repaint while the pointer stays over the same item or over empty space.
            if (overItem == MouseOverItem)
                return;

            MouseOverItem = overItem;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            MouseOverItem = null;
            // Also hides a tooltip that other code may have shown on this control.
            ToolTip.Hide(this);
            Invalidate();
        }

        private void Render(Graphics g)
        {
            // Rows stack downward from 0 in ItemHeight steps in collection order, matching the row
            // arithmetic in ItemAtY only when Height equals ItemHeight times the count.
            var curTop = 0;
            foreach (var item in Items)
            {
                RenderItem(item, g, curTop, item == MouseOverItem ? ItemRenderState.Hover : ItemRenderState.Off);
                curTop += ItemHeight;
            }
        }

        private enum ItemRenderState
        {
            Off, Hover, On
        }

        private void RenderItem(DragFountItem item, Graphics g, int top, ItemRenderState state)
        {
            // Disabling the control greys out every item, even items that are enabled themselves.
            var enabled = item.Enabled && Enabled;
            switch (state)
            {
                case ItemRenderState.Hover:
                    g.FillRectangle(Brushes.LightGray, 0, top, ClientSize.Width, ItemHeight);
                    break;
                case ItemRenderState.On:
                    g.FillRectangle(Brushes.Silver, 0, top, ClientSize.Width, ItemHeight);
                    break;
            }
            if (item.Image != null)
            {
                // The icon sits at x 6 and is centred vertically: with ItemHeight 40 and a
                // 16-pixel image its top is top + 12.
                g.DrawImage(item.Image, new Rectangle(6, top + ItemHeight / 2 - item.Image.Height / 2, item.Image.Width, item.Image.Height), 0, 0, item.Image.Width, item.Image.Height, GraphicsUnit.Pixel, enabled ? ImageAttributes : _disabledImageAttrs);
            }
            var textColor = enabled ? SystemColors.ControlText : SystemColors.GrayText;
            string title;
            // Text starting with "---" is a category header drawn in gray without its prefix; null
            // text draws a separator line.
            if (IsCategory(item.Text, out title))
            {
                TextRenderer.DrawText(g, title, SystemFonts.SmallCaptionFont, new Point(6, top + ItemHeight / 2 - SystemFonts.SmallCaptionFont.Height / 2), Color.Gray);
            }
            else if (item.Text != null)
            {
                // The text starts 12 pixels right of the row start plus the image width, so a
                // 16-pixel icon puts the text at x 28. Without an image it is at x 12.
                TextRenderer.DrawText(g, item.Text, Font, new Point(12 + (item.Image?.Width ?? 0), top + ItemHeight / 2 - Font.Height / 2), textColor);
            }
            else
            {
                g.DrawLine(Pens.LightGray, 0, top + ItemHeight / 2, Width, top + ItemHeight / 2);
            }
        }

        /// <summary>
        /// For example, "---Inputs" gives the title "Inputs", while null or "--x" returns false
        /// with a null title.
        /// </summary>
        public bool IsCategory(string text, out string title)
        {
            if (text != null && text.StartsWith("---"))
            {
                title = text.Substring(3);
                return true;
            }
            else
            {
                title = null;
                return false;
            }
        }
    }
}
