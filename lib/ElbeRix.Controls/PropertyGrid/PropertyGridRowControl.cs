/*
 * Lays out one row. Normally the name label sits at the row's indent and the editor sits right of
 * the label column line. Full-width or unnamed rows show the editor alone across the width. While
 * the user drags near the column line, LabelColumnDragged reports a clamped width, and ResizeEnded
 * fires on release. The row's own column moves only when LabelColumnWidth is set, which lays the
 * row out again. Label clicks are passed on as LabelClicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// One grid row: the item's name in the label column and its editor beside it. Dragging the
    /// edge between the two resizes the label column; <see cref="ResizeEnded"/> gets the new width.
    /// </summary>
    public class PropertyGridRowControl : Panel
    {
        private const int MinRowHeight = 22;
        private const int Indent = 12;
        private readonly Label label;
        private readonly ToolTip toolTip = new ToolTip();
        private readonly int level;
        private int labelColumnWidth;
        private bool dragging;

        public PropertyGridRowControl(IPropertyGridItem item, int labelColumnWidth, int level, bool fullWidth, int fixedHeight)
        {
            Item = item;
            this.level = level;
            // A row with no name has no label column and is laid out full-width even when the
            // adapter is not.
            FullWidth = fullWidth || string.IsNullOrEmpty(item.Name);
            Margin = new Padding(0);
            Padding = new Padding(0);

            // The hand cursor marks a label whose row opens a sub-adapter that can expand.
            label = new Label
            {
                Text = item.Name ?? string.Empty,
                AutoEllipsis = true,
                TextAlign = ContentAlignment.MiddleLeft,
                ImageAlign = ContentAlignment.MiddleRight,
                Image = item.Image,
                Visible = !FullWidth,
                Cursor = item.SubAdapter != null && item.SubAdapter.CanExpand ? Cursors.Hand : Cursors.Default
            };
            label.Click += (s, e) => LabelClicked?.Invoke(this, EventArgs.Empty);
            Controls.Add(label);

            if (item.Control != null)
            {
                Controls.Add(item.Control);
                item.Control.Margin = new Padding(0);
            }

            // Example: with fixedHeight 0, a 16-pixel editor gives 22, a 40-pixel editor gives 40,
            // and no editor gives 22.
            Height = fixedHeight > 0 ? fixedHeight : Math.Max(MinRowHeight, item.Control?.Height ?? 0);
            SetToolTip(item.ToolTip);
            UpdateValidity();
            this.labelColumnWidth = labelColumnWidth;
            // Setting Height above already ran LayoutRow through OnResize with a zero column
            // width, so the layout is done again here with the real width.
            LayoutRow();
        }

        /// <summary>Raised with the new label column width when the user stops dragging.</summary>
        public event Action<int> ResizeEnded;

        internal event EventHandler LabelClicked;

        internal event Action<int> LabelColumnDragged;

        public IPropertyGridItem Item { get; }

        public bool FullWidth { get; }

        public int LabelColumnWidth
        {
            get { return labelColumnWidth; }
            set
            {
                labelColumnWidth = value;
                LayoutRow();
            }
        }

        public void SetImage(Image image)
        {
            label.Image = image;
        }

        public void SetToolTip(string text)
        {
            toolTip.SetToolTip(label, text);
        }

        public void UpdateValidity()
        {
            label.ForeColor = Item.IsValid ? SystemColors.ControlText : Color.Red;
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            LayoutRow();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A drag starts only with the left button within 4 pixels of the column line. For
            // example, with a column at 150, X from 146 to 154 starts it.
            dragging = !FullWidth && e.Button == MouseButtons.Left && Math.Abs(e.X - labelColumnWidth) <= 4;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (FullWidth)
                return;
            if (dragging)
            {
                // Example: at level 2 in a 300-pixel row, the reported width stays between 44 and
                // 280. If the row is too narrow for that range, the lower bound wins.
                var width = Math.Max(level * Indent + 20, Math.Min(e.X, Width - 20));
                LabelColumnDragged?.Invoke(width);
            }
            Cursor = dragging || Math.Abs(e.X - labelColumnWidth) <= 4 ? Cursors.VSplit : Cursors.Default;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!dragging)
                return;
            dragging = false;
            // This reports the row's current column width, not the last dragged X. It reflects the
            // drag only if LabelColumnWidth was set in response to LabelColumnDragged.
            ResizeEnded?.Invoke(labelColumnWidth);
        }

        protected override void Dispose(bool disposing)
        {
            // The ToolTip is not a child control, so it is disposed here.
            if (disposing)
                toolTip.Dispose();
            base.Dispose(disposing);
        }

        private void LayoutRow()
        {
            // Skips calls that arrive before the constructor has created the label.
            if (label == null)
                return;
            var left = level * Indent;
            if (FullWidth)
            {
                // Example: at level 1 in a 300-pixel row, the editor spans from 12 with width 288.
                if (Item.Control != null)
                    Item.Control.SetBounds(left, 0, Math.Max(0, Width - left), Height);
                return;
            }

            // Example: at level 1 with the column at 150, the label spans 12 to 148 and the editor
            // starts at 152. The 2-pixel gaps keep the column line drawn at 150 visible.
            label.SetBounds(left, 0, Math.Max(0, labelColumnWidth - left - 2), Height);
            if (Item.Control != null)
                Item.Control.SetBounds(labelColumnWidth + 2, 0, Math.Max(0, Width - labelColumnWidth - 2), Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var pen = new Pen(SystemColors.ControlLight))
            {
                // Bottom separator between rows. The column line is drawn only when the label
                // column is shown.
                e.Graphics.DrawLine(pen, 0, Height - 1, Width, Height - 1);
                if (!FullWidth)
                    e.Graphics.DrawLine(pen, labelColumnWidth, 0, labelColumnWidth, Height);
            }
        }
    }
}
