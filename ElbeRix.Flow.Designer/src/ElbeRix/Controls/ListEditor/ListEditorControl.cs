/*
 * Keeps a vertical stack of rows, each wrapping one content control, and lets the owner decide,
 * through the two button events, what a new row holds and whether a row may go. OnControlAdded
 * wraps any plain control in a row, and the wrapping flag silences the nested add and remove calls
 * that this causes. As a result, each visible change triggers OnRowsChanged exactly once, which
 * lays out the rows and raises RulesChanged. OnLayout stacks the rows and resizes the control to
 * fit them, unless it is fill-docked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer;

namespace ElbeRix.Controls.ListEditor
{
    /// <summary>
    /// A list of editor rows, each with a plus and a minus button. A control added to
    /// <see cref="Control.Controls"/> is put into a new row; the plus button asks the owner for
    /// the control of a new row below it, the minus button removes the row unless the owner
    /// cancels. The list is as high as its rows.
    /// </summary>
    public class ListEditorControl : UserControl
    {
        /// <summary>
        /// True while a content control is being swapped for its row, so the inner Remove and Add
        /// do not report changes.
        /// </summary>
        private bool wrapping;

        public ListEditorControl()
        {
            BorderColor = Color.Black;
        }

        public event EventHandler<AddButtonClickEventArgs> AddButtonClick;

        public event EventHandler<RemoveButtonClickEventArgs> RemoveButtonClick;

        /// <summary>Raised whenever a row is added or removed.</summary>
        public event EventHandler RulesChanged;

        public bool Border { get; set; }

        public Color BorderColor { get; set; }

        /// <summary>The content controls of the rows, top to bottom.</summary>
        public IEnumerable<Control> RowContentControls =>
            Controls.OfType<ListEditorRowControl>().Select(r => r.ContentControl).ToList();

        protected override void OnControlAdded(ControlEventArgs e)
        {
            // Row controls added directly, and the nested add of a freshly made row, skip the
            // wrapping branch.
            if (!wrapping && !(e.Control is ListEditorRowControl))
            {
                wrapping = true;
                try
                {
                    // The content was appended at some child index. The row goes to that same
                    // index, so the content keeps its position in the list.
                    var index = Controls.GetChildIndex(e.Control);
                    Controls.Remove(e.Control);
                    var row = CreateRow(e.Control);
                    Controls.Add(row);
                    Controls.SetChildIndex(row, index);
                }
                finally
                {
                    wrapping = false;
                }
                // Called after the flag is reset, so the swap is reported once. Only the row, not
                // the bare content, reaches the base ControlAdded handling.
                OnRowsChanged();
                return;
            }

            base.OnControlAdded(e);
            if (!wrapping)
                OnRowsChanged();
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            if (!wrapping)
                OnRowsChanged();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            var inset = Border ? 1 : 0;
            var top = inset;
            foreach (var row in Controls.OfType<ListEditorRowControl>())
            {
                // Rows take the full inner width and keep their own height. For example, with
                // Border on and two 30-pixel rows, the rows start at 1 and 31, and the height
                // becomes 61 + 1 = 62.
                row.SetBounds(inset, top, Math.Max(0, ClientSize.Width - 2 * inset), row.Height);
                top += row.Height;
            }
            var height = top + inset;
            // Setting Height starts another layout pass. The inequality check ends that pass once
            // the height matches.
            if (Height != height && Dock != DockStyle.Fill)
                Height = height;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!Border)
                return;
            using (var pen = new Pen(BorderColor))
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
        }

        private ListEditorRowControl CreateRow(Control content)
        {
            var row = new ListEditorRowControl { ContentControl = content };
            row.AddButtonClick += Row_AddButtonClick;
            row.RemoveButtonClick += Row_RemoveButtonClick;
            return row;
        }

        private void Row_AddButtonClick(object sender, EventArgs e)
        {
            var row = (ListEditorRowControl)sender;
            var args = new AddButtonClickEventArgs(row.ContentControl);
            AddButtonClick?.Invoke(this, args);
            if (args.ControlToAdd == null)
                return;

            // The new row goes directly below the clicked one.
            var index = Controls.GetChildIndex(row) + 1;
            // This Add goes through OnControlAdded, which wraps the control in a row and raises
            // RulesChanged. The new row is found afterwards by its content.
            Controls.Add(args.ControlToAdd);
            var newRow = Controls.OfType<ListEditorRowControl>().First(r => r.ContentControl == args.ControlToAdd);
            Controls.SetChildIndex(newRow, index);
            PerformLayout();
        }

        private void Row_RemoveButtonClick(object sender, EventArgs e)
        {
            var row = (ListEditorRowControl)sender;
            var args = new RemoveButtonClickEventArgs(row.ContentControl);
            RemoveButtonClick?.Invoke(this, args);
            if (args.Cancel)
                return;

            // Removing the row raises RulesChanged through OnControlRemoved before the row is
            // disposed.
            Controls.Remove(row);
            row.Dispose();
            PerformLayout();
        }

        private void OnRowsChanged()
        {
            PerformLayout();
            RulesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Set <see cref="ControlToAdd"/> to the content of the new row.</summary>
        public class AddButtonClickEventArgs : EventArgs
        {
            public AddButtonClickEventArgs(Control clickedRowContent)
            {
                ClickedRowContent = clickedRowContent;
            }

            public Control ClickedRowContent { get; }

            public Control ControlToAdd { get; set; }
        }

        /// <summary>Set <see cref="Cancel"/> to keep the row.</summary>
        public class RemoveButtonClickEventArgs : EventArgs
        {
            public RemoveButtonClickEventArgs(Control rowContent)
            {
                RowContent = rowContent;
            }

            public Control RowContent { get; }

            public bool Cancel { get; set; }
        }
    }
}
