using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.IconPicker
{
    /// <summary>
    /// Pop-up list of the icons in the icon resources, with a name filter. A click marks an icon, a
    /// double-click (or OK) picks it: IconPicked gets its code name and the form closes. The form is
    /// placed with its top centre on AnchorPoint (screen coordinates).
    /// </summary>
    public class IconPickerForm : Form
    {
        private readonly TextBox filterBox;
        private readonly FlowLayoutPanel groupsPanel;
        private readonly Button okButton;
        private IMaybe<IconCodeName> selected = Actually.No<IconCodeName>();

        public IconPickerForm()
        {
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Size = new Size(420, 360);
            this.KeyPreview = true;
            this.filterBox = new TextBox { Dock = DockStyle.Top };
            this.groupsPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            this.okButton = new Button { Dock = DockStyle.Bottom, Text = "OK", Enabled = false };
            this.Controls.Add(this.groupsPanel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.filterBox);
            this.filterBox.TextChanged += (s, e) => this.BindIcons();
            this.okButton.Click += (s, e) =>
            {
                if (this.selected.TryGetValue(out var name))
                    this.Pick(name);
            };
            this.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                    this.Close();
            };
        }

        public event EventHandler<string> IconPicked;

        public Point AnchorPoint { get; set; }

        /// <summary>Fills the list and marks the icon of the given name (an empty name marks none).</summary>
        public void LoadControl(string iconName)
        {
            this.selected = string.IsNullOrEmpty(iconName) ? Actually.No<IconCodeName>() : new IconCodeName(iconName).ToSome();
            this.okButton.Enabled = this.selected.IsSome();
            this.BindIcons();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Location = new Point(this.AnchorPoint.X - this.Width / 2, this.AnchorPoint.Y);
        }

        private void BindIcons()
        {
            var filter = this.filterBox.Text.Trim();
            var icons = IconNames()
                .Where(n => filter.Length == 0 || n.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(n => new Icon<ImageProvider>(n, new IconCodeName(n), new string[0], false,
                    new ImageProvider(size => IconComposition.IconPreviewRenderer.Render(n, size))));
            this.groupsPanel.SuspendLayout();
            this.groupsPanel.Controls.Clear();
            var group = new IconGroupControl();
            group.Bind("Icons", icons, this.selected, 1.0f, name =>
            {
                this.selected = name.ToSome();
                this.okButton.Enabled = true;
                group.DeselectAllExcept(name);
            }, this.Pick);
            this.groupsPanel.Controls.Add(group);
            this.groupsPanel.ResumeLayout();
        }

        private void Pick(IconCodeName name)
        {
            this.IconPicked?.Invoke(this, name.ToString());
            this.Close();
        }

        /// <summary>
        /// The icon names of the resources: every resource key but the background ("_bg") and small
        /// ("small_") variations, turned back from the identifier-safe key ("arrow_left", "_0") into
        /// the icon name ("arrow-left", "0").
        /// </summary>
        private static string[] IconNames()
        {
            var set = IconPickerResources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
            if (set == null)
                return new string[0];
            return set.Cast<DictionaryEntry>()
                .Select(entry => (string)entry.Key)
                .Where(key => !key.EndsWith("_bg", StringComparison.Ordinal) && !key.StartsWith("small_", StringComparison.Ordinal))
                .Select(key => key.TrimStart('_').Replace('_', '-'))
                .OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }
    }
}
