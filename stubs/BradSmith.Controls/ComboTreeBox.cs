// Replacement for BradSmith.Controls.ComboTreeBox (not served by any registry): a combo box whose drop-down
// lists nodes with images; shows the selected node, or NullValue when none is selected.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BradSmith.Controls
{
    /// <summary>
    /// Draws itself as a flat or raised box showing the selected node's image and text, or
    /// NullValue in grey when nothing is selected. A left click toggles, and Alt+Down or F4 opens,
    /// a ToolStripDropDown that is rebuilt with one menu item per node, the selected one checked,
    /// and shown under the box. Clicking an item sets SelectedNode, which repaints and raises
    /// SelectedNodeChanged only when the reference changes. Up and Down step the selection without
    /// opening the list, stopping at the ends. The node collection calls NodesChanged on each
    /// change, which clears a selection that is no longer in the list.
    /// </summary>
    public class ComboTreeBox : Control
    {
        private const int ArrowWidth = 17;

        private readonly ToolStripDropDown dropDown;
        private ComboTreeNode selectedNode;
        private string nullValue = string.Empty;
        private bool allWhite;

        public ComboTreeBox()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            Nodes = new ComboTreeNodeCollection(NodesChanged);
            BackColor = SystemColors.Window;
            dropDown = new ToolStripDropDown { AutoClose = true, DropShadowEnabled = true };
            dropDown.Closed += (s, e) => Invalidate();
        }

        public event EventHandler SelectedNodeChanged;

        protected override Size DefaultSize => new Size(121, 21);

        public ComboTreeNodeCollection Nodes { get; }

        /// <summary>Images the nodes' <see cref="ComboTreeNode.ImageIndex"/> point into.</summary>
        [DefaultValue(null)]
        public ImageList Images { get; set; }

        /// <summary>Text shown while no node is selected.</summary>
        [DefaultValue("")]
        public string NullValue
        {
            get => nullValue;
            set
            {
                nullValue = value ?? string.Empty;
                Invalidate();
            }
        }

        /// <summary>Paints the box flat on white instead of as a raised combo button.</summary>
        [DefaultValue(false)]
        public bool AllWhite
        {
            get => allWhite;
            set
            {
                allWhite = value;
                Invalidate();
            }
        }

        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ComboTreeNode SelectedNode
        {
            get => selectedNode;
            set
            {
                if (ReferenceEquals(selectedNode, value))
                    return;
                selectedNode = value;
                Invalidate();
                OnSelectedNodeChanged(EventArgs.Empty);
            }
        }

        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DroppedDown
        {
            get => dropDown.Visible;
            set
            {
                if (value == dropDown.Visible)
                    return;
                if (value)
                    OpenDropDown();
                else
                    dropDown.Close(ToolStripDropDownCloseReason.CloseCalled);
            }
        }

        protected virtual void OnSelectedNodeChanged(EventArgs e) => SelectedNodeChanged?.Invoke(this, e);

        private void NodesChanged()
        {
            // A selection whose node was taken out of the list is dropped.
            if (selectedNode != null && !Nodes.Contains(selectedNode))
                SelectedNode = null;
            Invalidate();
        }

        private Image ImageOf(ComboTreeNode node)
        {
            if (node == null || Images == null || node.ImageIndex < 0 || node.ImageIndex >= Images.Images.Count)
                return null;
            return Images.Images[node.ImageIndex];
        }

        private void OpenDropDown()
        {
            if (!IsHandleCreated || Nodes.Count == 0)
                return;

            dropDown.Items.Clear();
            // The drop-down lists only these top-level nodes as plain menu items, unlike the
            // library's control, whose drop-down shows nodes with their children as an expandable
            // tree.
            foreach (var node in Nodes)
            {
                var item = new ToolStripMenuItem(node.Text, ImageOf(node))
                {
                    Tag = node,
                    Checked = ReferenceEquals(node, selectedNode),
                    AutoSize = true
                };
                item.Click += (s, e) =>
                {
                    SelectedNode = (ComboTreeNode)((ToolStripItem)s).Tag;
                    Focus();
                };
                dropDown.Items.Add(item);
            }

            dropDown.MinimumSize = new Size(Width, 0);
            dropDown.Show(this, new Point(0, Height));
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            Focus();
            DroppedDown = !DroppedDown;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            var key = keyData & Keys.KeyCode;
            return key == Keys.Up || key == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Alt && e.KeyCode == Keys.Down || e.KeyCode == Keys.F4)
            {
                DroppedDown = true;
                e.Handled = true;
                return;
            }

            // Up and Down step through the nodes without opening the list.
            if (Nodes.Count == 0 || (e.KeyCode != Keys.Up && e.KeyCode != Keys.Down))
                return;
            int index = selectedNode == null ? -1 : Nodes.IndexOf(selectedNode);
            index = e.KeyCode == Keys.Down ? Math.Min(index + 1, Nodes.Count - 1) : Math.Max(index - 1, 0);
            SelectedNode = Nodes[index];
            e.Handled = true;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var bounds = ClientRectangle;
            var back = !Enabled ? SystemColors.Control : allWhite ? Color.White : BackColor;
            using (var brush = new SolidBrush(back))
                g.FillRectangle(brush, bounds);
            ControlPaint.DrawBorder(g, bounds, allWhite ? Color.FromArgb(204, 206, 219) : SystemColors.ControlDark, ButtonBorderStyle.Solid);

            var arrowBox = new Rectangle(bounds.Right - ArrowWidth, bounds.Top + 1, ArrowWidth - 1, bounds.Height - 2);
            if (!allWhite)
                ControlPaint.DrawButton(g, arrowBox, DroppedDown ? ButtonState.Pushed : ButtonState.Normal);
            int cx = arrowBox.Left + arrowBox.Width / 2;
            int cy = arrowBox.Top + arrowBox.Height / 2;
            using (var brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
                g.FillPolygon(brush, new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) });

            var content = new Rectangle(bounds.Left + 3, bounds.Top + 1, arrowBox.Left - bounds.Left - 4, bounds.Height - 2);
            var image = ImageOf(selectedNode);
            if (image != null)
            {
                int size = Math.Min(16, content.Height);
                g.DrawImage(image, new Rectangle(content.Left, content.Top + (content.Height - size) / 2, size, size));
                content = new Rectangle(content.Left + size + 3, content.Top, Math.Max(0, content.Width - size - 3), content.Height);
            }

            string text = selectedNode?.Text ?? nullValue;
            var textColor = !Enabled ? SystemColors.GrayText : selectedNode == null ? SystemColors.GrayText : ForeColor;
            if (Focused && !allWhite)
                ControlPaint.DrawFocusRectangle(g, content);
            TextRenderer.DrawText(g, text, Font, content, textColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                dropDown.Dispose();
            base.Dispose(disposing);
        }
    }
}
