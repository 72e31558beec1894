using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls
{
    /// <summary>
    /// A list whose items are measured and painted by its <see cref="Delegate"/>. Items can be dragged
    /// to another list (the delegate of the target decides what is dropped) and, with
    /// <see cref="AllowReordering"/>, moved within the list.
    /// </summary>
    public class CustomListBox : ListBox
    {
        private const string DragFormat = "ElbeRix.Controls.CustomListBox.Item";

        private Point dragStart;
        private int dragIndex = -1;

        public CustomListBox()
        {
            DrawMode = DrawMode.OwnerDrawVariable;
            IntegralHeight = false;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ICustomListBoxDelegate Delegate { get; set; }

        [DefaultValue(false)]
        public bool AllowReordering { get; set; }

        [DefaultValue(true)]
        public bool HasBorder
        {
            get => BorderStyle != BorderStyle.None;
            set => BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None;
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            if (Delegate != null && e.Index >= 0 && e.Index < Items.Count)
                e.ItemHeight = Delegate.MeasureItemHeight(this, e.Index, e.Graphics);
            base.OnMeasureItem(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            using (var background = new SolidBrush(BackColor))
                e.Graphics.FillRectangle(background, e.Bounds);
            if (e.Index < 0 || e.Index >= Items.Count)
                return;
            if (Delegate != null)
            {
                Delegate.PaintItem(this, e.Index, e.Bounds, e.Graphics);
            }
            else
            {
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), Font, e.Bounds, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndex >= 0 && Delegate != null && !Delegate.IsItemSelectable(this, SelectedIndex))
            {
                SelectedIndex = -1;
                return;
            }
            Invalidate();
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            dragIndex = e.Button == MouseButtons.Left ? IndexFromPoint(e.Location) : -1;
            dragStart = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragIndex < 0 || dragIndex >= Items.Count || e.Button != MouseButtons.Left)
                return;
            var dragSize = SystemInformation.DragSize;
            if (Math.Abs(e.X - dragStart.X) < dragSize.Width && Math.Abs(e.Y - dragStart.Y) < dragSize.Height)
                return;
            var data = new DataObject();
            data.SetData(DragFormat, new DraggedItem(this, dragIndex, Items[dragIndex]));
            dragIndex = -1;
            DoDragDrop(data, DragDropEffects.Move);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            dragIndex = -1;
            base.OnMouseUp(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            var dragged = e.Data?.GetData(DragFormat) as DraggedItem;
            if (dragged == null)
                e.Effect = DragDropEffects.None;
            else if (dragged.Source == this)
                e.Effect = AllowReordering ? DragDropEffects.Move : DragDropEffects.None;
            else
                e.Effect = Delegate == null || Delegate.CanDrop(this, dragged.Item) ? DragDropEffects.Move : DragDropEffects.None;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            var dragged = e.Data?.GetData(DragFormat) as DraggedItem;
            if (dragged == null)
                return;
            int target = IndexFromPoint(PointToClient(new Point(e.X, e.Y)));
            if (target < 0 || target > Items.Count)
                target = Items.Count;

            if (dragged.Source == this)
            {
                if (!AllowReordering || target == dragged.Index)
                    return;
                Items.RemoveAt(dragged.Index);
                if (target > dragged.Index)
                    target--;
                target = Math.Min(target, Items.Count);
                Items.Insert(target, dragged.Item);
                SelectedIndex = target;
            }
            else
            {
                if (Delegate != null && !Delegate.CanDrop(this, dragged.Item))
                    return;
                var item = Delegate != null ? Delegate.ItemForDrop(this, dragged.Item) : dragged.Item;
                if (item == null)
                    return;
                target = Math.Min(target, Items.Count);
                Items.Insert(target, item);
                SelectedIndex = target;
            }
        }

        private sealed class DraggedItem
        {
            public DraggedItem(CustomListBox source, int index, object item)
            {
                Source = source;
                Index = index;
                Item = item;
            }

            public CustomListBox Source { get; }

            public int Index { get; }

            public object Item { get; }
        }
    }
}
