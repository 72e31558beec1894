/*
 * Shows a pinned step as a 36-pixel-high bold label, lightened from its swimlane's colour, or
 * AliceBlue when there is no swimlane. Bind stores the PinnedStepInstance and its text, showing
 * null as empty, and returns the control so calls can be chained. A click on the control or its
 * label only raises PinnedStepClicked and leaves the pinning to whoever listens.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls
{
    /// <summary>
    /// A pinned step in the debugger, in its swimlane's colour; a click asks the debugger to pin
    /// or unpin it.
    /// </summary>
    public class PinnedStepTesterControl : UserControl
    {
        private readonly DebugExecutionHandlers handlers;
        private readonly Label textLabel;

        public event EventHandler PinnedStepClicked;

        public PinnedStepTesterControl(DebugExecutionHandlers handlers, Swimlane swimlane)
        {
            this.handlers = handlers;
            textLabel = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold)
            };
            Controls.Add(textLabel);
            Height = 36;
            Margin = new Padding(3);
            BackColor = swimlane != null ? ControlPaint.Light(swimlane.BackColor) : Color.AliceBlue;
            Click += OnClick;
            // The label fills the whole control, so its clicks have to be forwarded as well.
            textLabel.Click += OnClick;
        }

        public PinnedStepInstance Instance { get; private set; }

        public PinnedStepTesterControl Bind(PinnedStepInstance instance, string text)
        {
            Instance = instance;
            textLabel.Text = text ?? "";
            return this;
        }

        private void OnClick(object sender, EventArgs e)
        {
            PinnedStepClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
