/*
 * Draws each combo box item itself: a fill colour chosen from the item's state, the item text
 * left-aligned and cut with an ellipsis, then a one-pixel frame around the item.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls.White
{
    /// <summary>
    /// A white, owner-drawn combo box: items are drawn on Color1 (Color2 while highlighted) and
    /// the frame in Color3, with Color4 for the selected item's text background.
    /// </summary>
    public class WhiteComboBox : ComboBox
    {
        public WhiteComboBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            BackColor = Color.White;
        }

        public Color Color1 { get; set; } = Color.White;

        public Color Color2 { get; set; } = Color.Gainsboro;

        public Color Color3 { get; set; } = Color.White;

        public Color Color4 { get; set; } = Color.PaleGoldenrod;

        public bool IsDroppedDown
        {
            get => DroppedDown;
            set => DroppedDown = value;
        }

        public bool Soreted
        {
            get => Sorted;
            set => Sorted = value;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // A negative index means there is no item to draw, as with an empty edit area.
            if (e.Index < 0)
                return;
            bool highlighted = (e.State & DrawItemState.Selected) != 0;
            bool isEdit = (e.State & DrawItemState.ComboBoxEdit) != 0;
            // A highlighted entry in the drop-down list gets Color2, the edit area showing the
            // selected item gets Color4, and anything else gets Color1.
            var back = highlighted && !isEdit ? Color2 : isEdit && SelectedIndex == e.Index ? Color4 : Color1;
            using (var brush = new SolidBrush(back))
                e.Graphics.FillRectangle(brush, e.Bounds);
            TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), Font, e.Bounds, ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            using (var pen = new Pen(Color3))
                e.Graphics.DrawRectangle(pen, e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height - 1);
        }
    }
}
