using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Designer.DebugClient.UI.Controls;
using ElbeRix.Flow.Engine.Runtime;

namespace ElbeRix.Flow.Designer.DebugClient.UI
{
    /// <summary>
    /// One track of a debug run: the step the run stands at (icon and text), the control the step
    /// needs from the user, and the values of the run's variables and common values.
    /// </summary>
    public class DebuggerControl : UserControl
    {
        private readonly DebugExecutionHandlers handlers;
        private readonly PictureBox stepIcon;
        private readonly Label stepLabel;
        private readonly Panel stepPanel;
        private readonly ListView trinketsView;
        private readonly FlowLayoutPanel pinnedPanel;

        public DebuggerControl(DebugExecutionHandlers handlers, AdminSession session)
        {
            this.handlers = handlers;
            Session = session;
            Font = new Font("Segoe UI", 8.25F);

            var header = new Panel { Dock = DockStyle.Top, Height = WantedIconSize.Height + 8 };
            stepIcon = new PictureBox { Location = new Point(4, 4), Size = WantedIconSize, SizeMode = PictureBoxSizeMode.Zoom };
            stepLabel = new Label { Location = new Point(WantedIconSize.Width + 10, 4), AutoSize = true, Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold) };
            header.Controls.Add(stepIcon);
            header.Controls.Add(stepLabel);

            trinketsView = new ListView { Dock = DockStyle.Bottom, Height = 150, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
            trinketsView.Columns.Add("Variable", 120);
            trinketsView.Columns.Add("Value", 200);

            stepPanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            pinnedPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };

            Controls.Add(stepPanel);
            Controls.Add(pinnedPanel);
            Controls.Add(trinketsView);
            Controls.Add(header);
        }

        /// <summary>
        /// Tells this track apart from the other tracks of the debug session.
        /// </summary>
        public Guid Identity { get; } = Guid.NewGuid();

        public AdminSession Session { get; }

        public Size WantedIconSize => new Size(32, 32);

        /// <summary>
        /// Shows a step that needs the user: its icon and text, and the control taking the input.
        /// </summary>
        public void SetStep(Control control, Bitmap image, string text)
        {
            stepIcon.Image = image;
            stepLabel.Text = text ?? "";
            SetStep(control);
        }

        /// <summary>
        /// Replaces the step control, keeping the step's icon and text.
        /// </summary>
        public void SetStep(Control control)
        {
            stepPanel.Controls.Clear();
            control.Dock = DockStyle.Fill;
            stepPanel.Controls.Add(control);
        }

        /// <summary>
        /// Shows a step the run passes without the user (for instance one held at a breakpoint).
        /// </summary>
        public void SetStepNoUserAction(Bitmap image, string text)
        {
            stepIcon.Image = image;
            stepLabel.Text = text ?? "";
            stepPanel.Controls.Clear();
        }

        /// <summary>
        /// Lists the variables' values, then the common values.
        /// </summary>
        public void SetTrinkets(ITrinketSpace trinkets, ITrinketSpace commonTrinkets)
        {
            trinketsView.BeginUpdate();
            trinketsView.Items.Clear();
            trinketsView.Groups.Clear();
            AddGroup("Variables", trinkets);
            AddGroup("Common", commonTrinkets);
            trinketsView.EndUpdate();
        }

        private void AddGroup(string name, ITrinketSpace trinkets)
        {
            if (trinkets == null)
                return;
            var group = trinketsView.Groups.Add(name, name);
            foreach (var key in trinkets.Keys.OrderBy(k => k))
            {
                var item = new ListViewItem(new[] { key, trinkets.Read(key)?.ToString() ?? "" }) { Group = group };
                trinketsView.Items.Add(item);
            }
        }

        /// <summary>
        /// Pins a pinned step's control above the step, where it stays while the run goes on, or
        /// unpins it again.
        /// </summary>
        public void PinnedStepToggle(PinnedStepTesterControl control)
        {
            if (control.Parent == pinnedPanel)
            {
                pinnedPanel.Controls.Remove(control);
                return;
            }
            control.Parent?.Controls.Remove(control);
            control.Dock = DockStyle.None;
            control.Width = Math.Max(pinnedPanel.ClientSize.Width - 6, control.Width);
            pinnedPanel.Controls.Add(control);
        }

        /// <summary>
        /// The run has ended: no step control is shown any more.
        /// </summary>
        public void SetStepFinished()
        {
            stepPanel.Controls.Clear();
            stepLabel.Text = "Finished";
            stepIcon.Image = null;
        }
    }
}
