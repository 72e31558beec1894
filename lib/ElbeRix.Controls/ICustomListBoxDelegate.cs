using System.Drawing;

namespace ElbeRix.Controls
{
    /// <summary>
    /// Decides for a <see cref="CustomListBox"/> which items can be selected, what a drop adds, and
    /// how items are measured and painted.
    /// </summary>
    public interface ICustomListBoxDelegate
    {
        bool IsItemSelectable(CustomListBox listBox, int index);

        /// <summary>
        /// The item to insert for data dropped on the list.
        /// </summary>
        object ItemForDrop(CustomListBox listBox, object droppedData);

        bool CanDrop(CustomListBox listBox, object droppedData);

        int MeasureItemHeight(CustomListBox listBox, int index, Graphics graphics);

        void PaintItem(CustomListBox listBox, int index, Rectangle bounds, Graphics graphics);
    }
}
