/*
 * Lays out one panel per item of Rows, top to bottom, and rebuilds that panel list whenever Rows
 * changes, reusing the panel of any item still present. Each panel's content comes from the
 * CreateRow handler, or from a plain label with the item's text when no handler supplies one.
 * Mouse-down or focus on any control inside a panel sets SelectedItem to that panel's item, which
 * repaints the row backgrounds and raises SelectionChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Controls.ViewListBox
{
    /// <summary>
    /// A list whose rows are controls: for every item in <see cref="Rows"/> the owner makes the
    /// row's control in <see cref="CreateRow"/>. A click anywhere in a row selects it. With
    /// <see cref="LockFirstRow"/> the first item keeps its place when rows are moved.
    /// </summary>
    public class ViewListBox : FlowLayoutPanel
    {
        private static readonly Color SelectedColor = Color.FromArgb(204, 232, 255);
        private object selectedItem;

        public ViewListBox()
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
            Rows.CollectionChanged += Rows_CollectionChanged;
        }

        public event EventHandler<CreateRowEventArgs> CreateRow;

        public event EventHandler SelectionChanged;

        public ObservableCollection<object> Rows { get; } = new ObservableCollection<object>();

        public bool LockFirstRow { get; set; }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Items not in Rows, and null, clear the selection; setting the current value
                // again raises nothing.
                var item = value != null && Rows.Contains(value) ? value : null;
                if (Equals(item, selectedItem))
                    return;
                selectedItem = item;
                UpdateSelection();
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int SelectedIndex
        {
            get { return selectedItem == null ? -1 : Rows.IndexOf(selectedItem); }
            set { SelectedItem = value >= 0 && value < Rows.Count ? Rows[value] : null; }
        }

        public void MoveUp(object item)
        {
            var index = Rows.IndexOf(item);
            // With LockFirstRow the item at index 1 may not move up, so index 0 keeps its item;
            // the item at index 0 and missing items (-1) never move.
            if (index > (LockFirstRow ? 1 : 0))
                Rows.Move(index, index - 1);
        }

        public void MoveDown(object item)
        {
            var index = Rows.IndexOf(item);
            // Stops at the last row and, with LockFirstRow, keeps the first item from moving down.
            if (index >= 0 && index < Rows.Count - 1 && !(LockFirstRow && index == 0))
                Rows.Move(index, index + 1);
        }

        private void Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SuspendLayout();
            try
            {
                // Existing panels are matched to items by reference; a reference listed twice
                // reuses its panel once and gets a new panel for the second place. Panels left
                // unmatched belong to removed items and are disposed.
                var old = Controls.OfType<RowPanel>().ToList();
                Controls.Clear();
                foreach (var item in Rows)
                {
                    var row = old.FirstOrDefault(r => ReferenceEquals(r.Item, item));
                    if (row == null)
                        row = MakeRow(item);
                    else
                        old.Remove(row);
                    Controls.Add(row);
                }
                foreach (var removed in old)
                    removed.Dispose();
                ResizeRows();
            }
            finally
            {
                ResumeLayout(true);
            }

            // Clearing a selection whose item was removed raises SelectionChanged; otherwise only
            // the backgrounds are refreshed, including those of new panels.
            if (selectedItem != null && !Rows.Contains(selectedItem))
                SelectedItem = null;
            else
                UpdateSelection();
        }

        private RowPanel MakeRow(object item)
        {
            var args = new CreateRowEventArgs(item);
            CreateRow?.Invoke(this, args);
            var control = args.Control ?? new Label { Text = item?.ToString() ?? string.Empty, AutoSize = false };
            // The row takes the content's height, but never less than 20 pixels.
            var row = new RowPanel(item) { Height = Math.Max(control.Height, 20), Margin = new Padding(0) };
            row.Controls.Add(control);
            HookSelection(row, item);
            return row;
        }

        private void HookSelection(Control control, object item)
        {
            // Hooks every nested control, and any control added later through ControlAdded, so a
            // click anywhere in the row selects its item.
            control.MouseDown += (s, e) => SelectedItem = item;
            control.Enter += (s, e) => SelectedItem = item;
            control.ControlAdded += (s, e) => HookSelection(e.Control, item);
            foreach (Control child in control.Controls)
                HookSelection(child, item);
        }

        private void UpdateSelection()
        {
            foreach (var row in Controls.OfType<RowPanel>())
                row.BackColor = Equals(row.Item, selectedItem) ? SelectedColor : BackColor;
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            ResizeRows();
        }

        private void ResizeRows()
        {
            // Rows fill the client width less the panel's padding: a width of 200 with 3 pixels on
            // each side gives 194. A negative width is clamped to 0.
            var width = ClientSize.Width - Padding.Horizontal;
            foreach (Control row in Controls)
                row.Width = Math.Max(0, width);
        }

        /// <summary>Set <see cref="Control"/> to the control shown for <see cref="Item"/>.</summary>
        public class CreateRowEventArgs : EventArgs
        {
            public CreateRowEventArgs(object item)
            {
                Item = item;
            }

            public object Item { get; }

            public Control Control { get; set; }
        }

        private class RowPanel : Panel
        {
            public RowPanel(object item)
            {
                Item = item;
            }

            public object Item { get; }
        }
    }
}
