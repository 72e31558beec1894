using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// A property grid built from an <see cref="IAmazingPropertyGridAdapter"/>: rows grouped by
    /// category under a heading, nested adapters indented below their row (a click on the row's
    /// label opens or closes them). Every change reported by the adapter raises
    /// <see cref="PropertyChanged"/>.
    /// </summary>
    public class AmazingPropertyGrid : FlowLayoutPanel
    {
        private IAmazingPropertyGridAdapter propertyGridAdapter;
        private readonly Dictionary<IAmazingPropertyGridAdapter, List<IPropertyGridItem>> itemCache =
            new Dictionary<IAmazingPropertyGridAdapter, List<IPropertyGridItem>>();
        private int? labelColumnWidth;
        private bool rebuilding;

        public AmazingPropertyGrid()
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
            BackColor = Color.White;
        }

        public event EventHandler PropertyChanged;

        public int MinLabelWidth { get; set; } = 80;

        /// <summary>Orders the categories; null keeps them in the order they first appear.</summary>
        public IComparer<string> CategoryComparer { get; set; }

        public IAmazingPropertyGridAdapter PropertyGridAdapter
        {
            get { return propertyGridAdapter; }
            set
            {
                if (propertyGridAdapter != null)
                    propertyGridAdapter.PropertyChanged -= Adapter_PropertyChanged;
                propertyGridAdapter = value;
                itemCache.Clear();
                if (propertyGridAdapter != null)
                    propertyGridAdapter.PropertyChanged += Adapter_PropertyChanged;
                Rebuild();
            }
        }

        private IEnumerable<PropertyGridRowControl> Rows => Controls.OfType<PropertyGridRowControl>();

        /// <summary>Fixes the label column width instead of fitting it to the names.</summary>
        public void SetLabelColumnWidth(int width)
        {
            labelColumnWidth = width;
            foreach (var row in Rows)
                row.LabelColumnWidth = width;
        }

        public void OnPropertyChanged(object item = null)
        {
            foreach (var row in Rows)
                row.UpdateValidity();
            PropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateEnablednessForItem(IPropertyGridItem item, bool enabled)
        {
            var row = FindRow(item);
            if (row?.Item.Control != null)
                row.Item.Control.Enabled = enabled;
        }

        public void UpdateImageForItem(IPropertyGridItem item, Image image)
        {
            FindRow(item)?.SetImage(image);
        }

        public void UpdateTooltipForItem(IPropertyGridItem item, string text)
        {
            FindRow(item)?.SetToolTip(text);
        }

        private PropertyGridRowControl FindRow(IPropertyGridItem item)
        {
            return item == null ? null : Rows.FirstOrDefault(r => ReferenceEquals(r.Item, item));
        }

        private void Adapter_PropertyChanged(IPropertyGridItem item, object value)
        {
            if (!rebuilding)
                OnPropertyChanged(item);
        }

        private void Rebuild()
        {
            rebuilding = true;
            SuspendLayout();
            try
            {
                var scroll = VerticalScroll.Value;
                var oldControls = Controls.Cast<Control>().ToList();
                Controls.Clear();
                foreach (var old in oldControls)
                {
                    // The editors belong to the items (and often to their owner), so only the
                    // row around them goes.
                    if (old is PropertyGridRowControl row && row.Item.Control != null)
                        row.Controls.Remove(row.Item.Control);
                    old.Dispose();
                }
                if (propertyGridAdapter != null)
                {
                    var width = labelColumnWidth ?? Math.Max(MinLabelWidth, MeasureNames(propertyGridAdapter, 0) + 8);
                    AddAdapter(propertyGridAdapter, 0, width, true);
                }
                ResizeRows();
                if (scroll > 0 && VerticalScroll.Visible)
                    VerticalScroll.Value = Math.Min(scroll, VerticalScroll.Maximum);
            }
            finally
            {
                ResumeLayout(true);
                rebuilding = false;
            }
        }

        private int MeasureNames(IAmazingPropertyGridAdapter adapter, int level)
        {
            if (adapter is IEnumerable<IAmazingPropertyGridAdapter> composite)
                return composite.Select(child => MeasureNames(child, level)).DefaultIfEmpty(0).Max();

            var widest = 0;
            foreach (var item in ItemsOf(adapter))
            {
                if (!string.IsNullOrEmpty(item.Name))
                    widest = Math.Max(widest, level * 12 + TextRenderer.MeasureText(item.Name, Font).Width + (item.Image != null ? item.Image.Width : 0));
                if (item.SubAdapter != null && item.SubAdapter.IsExpanded)
                    widest = Math.Max(widest, MeasureNames(item.SubAdapter, level + 1));
            }
            return widest;
        }

        /// <summary>
        /// The adapter's items, asked for once per adapter while it is shown, so that editors made
        /// while the items are built are not made again when rows open or close.
        /// </summary>
        private List<IPropertyGridItem> ItemsOf(IAmazingPropertyGridAdapter adapter)
        {
            if (!itemCache.TryGetValue(adapter, out var items))
                itemCache[adapter] = items = adapter.GetItems().Where(i => i != null).ToList();
            return items;
        }

        private void AddAdapter(IAmazingPropertyGridAdapter adapter, int level, int width, bool showCategories)
        {
            if (adapter is IEnumerable<IAmazingPropertyGridAdapter> composite)
            {
                foreach (var child in composite)
                    AddAdapter(child, level, width, showCategories);
                return;
            }

            var groups = ItemsOf(adapter).GroupBy(i => i.Category ?? string.Empty).ToList();
            if (CategoryComparer != null)
                groups = groups.OrderBy(g => g.Key, CategoryComparer).ToList();

            foreach (var group in groups)
            {
                if (showCategories && group.Key.Length > 0 && level == 0)
                {
                    Controls.Add(new Label
                    {
                        Text = group.Key,
                        Font = new Font(Font, FontStyle.Bold),
                        BackColor = SystemColors.Control,
                        TextAlign = ContentAlignment.MiddleLeft,
                        Margin = new Padding(0),
                        Height = 22
                    });
                }

                foreach (var item in group)
                    AddItem(adapter, item, level, width);
            }
        }

        private void AddItem(IAmazingPropertyGridAdapter adapter, IPropertyGridItem item, int level, int width)
        {
            var sub = item.SubAdapter;
            var hasRow = item.Control != null || !string.IsNullOrEmpty(item.Name) || sub == null;
            if (hasRow)
            {
                var row = new PropertyGridRowControl(item, width, level, adapter.FullWidth, adapter.Height);
                row.LabelColumnDragged += SetLabelColumnWidth;
                row.LabelClicked += (s, e) =>
                {
                    if (sub != null && sub.CanExpand)
                    {
                        sub.IsExpanded = !sub.IsExpanded;
                        Rebuild();
                    }
                };
                Controls.Add(row);
            }

            if (sub != null && (sub.IsExpanded || !sub.CanExpand || !hasRow))
                AddAdapter(sub, hasRow ? level + 1 : level, width, false);
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            ResizeRows();
        }

        private void ResizeRows()
        {
            var width = ClientSize.Width - Padding.Horizontal;
            foreach (Control control in Controls)
                control.Width = Math.Max(0, width);
        }
    }
}
