/*
 * Lays out and paints a horizontal popup strip of icon buttons with a small pointer on its top
 * edge. ConnectToItem must run first: it takes the buttons from the subclass, sizes the box from
 * the icons, centres it on a screen point, assigns each button's HitArea and builds the background
 * path. Render, SetHover and CoverPoint all rely on that state. SetHover turns mouse positions
 * into hover flags and reports whether anything changed, and hover painting rounds only the outer
 * ends of the strip.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.Canvas
{
    public abstract class ActionMenuConfiguration
    {
        /// <summary>
        /// Padding in pixels around each icon. It also sets the hover corner radius (MARGIN + 2 =
        /// 8) and the CoverPoint tolerance.
        /// </summary>
        private const int MARGIN = 6;
        private GraphicsPath menuBoxPath;
        private Rectangle menuRect;

        /// <summary>
        /// A snapshot of MenuButtons taken in ConnectToItem. It stays null until then, and Buttons
        /// returns that null.
        /// </summary>
        private ActionMenuButton[] buttons;

        /// <summary>
        /// Evaluated again on every ConnectToItem, so the button set can differ for each item the
        /// menu is connected to.
        /// </summary>
        protected abstract IEnumerable<ActionMenuButton> MenuButtons();
        
        public IEnumerable<ActionMenuButton> Buttons => buttons;

        public void Render(Graphics graphics)
        {
            // menu box
            using (var brush = new SolidBrush(Color.FromArgb(200, 60, 60, 60)))
            {
                graphics.FillPath(brush, menuBoxPath);
            }

            // buttons
            foreach (var menuButton in buttons)
            {
                RenderButton(graphics, menuButton);
            }
        }

        private void RenderButton(Graphics graphics, ActionMenuButton menuButton)
        {
            var img = menuButton.Icon;
            int h = img.Height;
            // Centres the icon in its hit area. For example, a 16 px icon in a 28 px high area
            // gets a 6 px top margin.
            var vMargin = (menuButton.HitArea.Height - h) / 2f;
            int w = img.Width;
            var hMargin = (menuButton.HitArea.Width - w) / 2f;
            var imgRect = new Rectangle((int)(menuButton.HitArea.X + hMargin), (int)(menuButton.HitArea.Y + vMargin), w, h);
            // The highlight is painted before the icon so the icon stays on top, and only enabled
            // buttons show it.
            if (menuButton.Enabled && menuButton.Hover)
            {
                DrawHoverEffect(graphics, menuButton);
            }

            if (menuButton.Enabled == false)
            {
                DrawImageWithOpacity(graphics, img, imgRect, 0.25f);
            }
            else
            {
                graphics.DrawImage(img, imgRect);
            }
        }

        private void DrawHoverEffect(Graphics graphics, ActionMenuButton menuButton)
        {
            using (var fillBrush = new SolidBrush(menuButton.Selected ? Color.FromArgb(200, 122, 122, 122) : Color.FromArgb(200, 192, 192, 192)))
            {
                // A lone button is both first and last, so all four of its corners are rounded.
                // Otherwise only the outer ends of the strip are rounded, matching the rounded
                // menu box.
                if (menuButton.Equals(buttons.First()) && menuButton.Equals(buttons.Last()))
                {
                    graphics.FillRoundRectangle(fillBrush, menuButton.HitArea, MARGIN + 2);

                }
                else if (menuButton.Equals(buttons.First()))
                {
                    graphics.FillLeftRoundRectangle(fillBrush, menuButton.HitArea, MARGIN + 2);
                }
                else if (menuButton.Equals(buttons.Last()))
                {
                    graphics.FillRightRoundRectangle(fillBrush, menuButton.HitArea, MARGIN + 2);
                }
                else
                {
                    graphics.FillRectangle(fillBrush, menuButton.HitArea);
                }
            }
        }

        private void DrawImageWithOpacity(Graphics g, Image image, Rectangle destRect, float opacity)
        {
            var imageAttributes = new ImageAttributes();
            // The default ColorMatrix is the identity, so setting Matrix33 scales only alpha. A
            // value of 0.25 draws the icon at a quarter of its own alpha.
            var colorMatrix = new ColorMatrix
            {
                Matrix33 = opacity // 调整不透明度
            };

            imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

            using (imageAttributes)
            {
                g.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
            }
        }

        public void ConnectToItem(BoundedItem item, Point screenPoint)
        {
            buttons = MenuButtons().ToArray();

            // Every cell is square, sized from the tallest icon plus MARGIN on each side, and the
            // width is that size times the button count. For example, three 16 px icons give 28 px
            // cells and an 84 px width. Max throws if MenuButtons yields nothing.
            var width = buttons.Select(x => x.Icon).Select(i => i.Height + MARGIN * 2).Max() * buttons.Length;
            var height = buttons.Select(x => x.Icon).Select(i => i.Height + MARGIN * 2).Max();
            var arrowHeight = 12;
            var margin = MARGIN;

            // The box is centred horizontally on the point, and its top sits MARGIN - 3 = 3 px
            // below it.
            menuRect = new Rectangle(screenPoint.X - width / 2, screenPoint.Y - 3 + margin, width, height);
            // Must follow the menuRect assignment, because hit areas are computed from it.
            SetHitAreas();

            Rectangle box = menuRect;

            // Reconnecting replaces the outline, so the previous GraphicsPath is disposed first.
            if (menuBoxPath != null)
            {
                menuBoxPath.Dispose();
                menuBoxPath = null;
            }

            menuBoxPath = new GraphicsPath();
            menuBoxPath.AddRoundRectangle(box, 8);

            // A triangle 12 px wide whose tip is MARGIN px above the top centre. With the offsets
            // above, the tip lands 3 px above screenPoint. The fourth point repeats the first.
            menuBoxPath.AddPolygon(new Point[]{
                new Point(box.Left + box.Width / 2 - arrowHeight / 2, box.Top),
                new Point(box.Left + box.Width / 2, box.Top - margin),
                new Point(box.Left + box.Width / 2 + arrowHeight / 2, box.Top),
                new Point(box.Left + box.Width / 2 - arrowHeight/2, box.Top)
            });
        }

        private void SetHitAreas()
        {
            float x = 0;
            foreach (var menuButton in buttons)
            {
                var img = menuButton.Icon;
                int vMargin = (menuRect.Height - img.Height) / 2;
                // Each cell gets an equal share of the box width. Integer halving can trim a
                // pixel, so a 15 px icon in a 28 px cell gets hMargin 6 and a 27 px hit area.
                int hMargin = (menuRect.Width / buttons.Length - img.Width) / 2;

                menuButton.HitArea = new RectangleF(menuRect.X + x, menuRect.Y, img.Width + hMargin * 2, img.Height + vMargin * 2);

                // Advancing by each hit area's width lays the buttons out left to right with no
                // gaps between them.
                x += menuButton.HitArea.Width;
            }
        }

        public bool SetHover(Point location)
        {
            // Becomes true only when some button's hover flag flips, so the caller can skip
            // repainting otherwise.
            var changed = false;
            foreach (var menuButton in buttons)
            {
                if ((!menuButton.Hover) && (menuButton.HitArea.Contains(location)))
                {
                    menuButton.Hover = true;
                    changed = true;
                    // A button that was just switched on cannot match the switch-off test, so that
                    // test is skipped.
                    continue;
                }

                if ((menuButton.Hover) && (!menuButton.HitArea.Contains(location)))
                {
                    menuButton.Hover = false;
                    changed = true;
                }
            }
            return changed;
        }

        public bool CoverPoint(Point location)
        {
            Rectangle r = menuRect;
            // Inflating by 12 px on every side also takes in the pointer triangle, which rises
            // MARGIN px above the box.
            r.Inflate(MARGIN * 2, MARGIN * 2);
            return r.Contains(location);
        }
    }
}
